using UnityEngine;

public class MissionSelectBuildMoreController : MonoBehaviour
{

    #region MEMBERS

    public GameObject button;

    #endregion

    /// <summary>
    /// Called on the first frame.
    /// </summary>
    void Start()
    {
        // Paired with the removal in OnDestroy so the button's listener never calls into a
        // destroyed controller.
        UIEventListener.Get(button).onClick += HandleButtonClick;
    }

    /// <summary>
    /// Called every frame.
    /// </summary>
    void Update()
    {

    }

    void OnDestroy()
    {
        UIEventListener.Get(button).onClick -= HandleButtonClick;
    }

    void HandleButtonClick(GameObject go)
    {
        SceneManager.Instance.ShowScene(SceneManager.Scene.Build);
    }
}
