/*
 * Wires the child skip button to show the intro scene; the button starts hidden and its click
 * handler is removed on destroy.
 */
using UnityEngine;

public class VideoSceneScript : MonoBehaviour {

    public UIImageButton skipButton;
    
	void Start () {
        // Replaces any inspector value with the first UIImageButton found under this object.
        skipButton = gameObject.GetComponentInChildren<UIImageButton>();
        UIEventListener.Get(skipButton.gameObject).onClick += OnButtonPress;
        skipButton.gameObject.SetActive(false);
	}
	
	void Update () {
	
	}

    void OnDestroy(){
        UIEventListener.Get(skipButton.gameObject).onClick -= OnButtonPress;
    }

    void OnButtonPress(GameObject go) {
        SceneManager.Instance.ShowScene(SceneManager.Scene.Intro);
    }
}
