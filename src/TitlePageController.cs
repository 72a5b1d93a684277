/*
 * Shows the title page, opens the localized privacy policy link when its button is pressed, and
 * moves to the menu scene once the intro animation ends.
 */
using UnityEngine;
using System.Collections;

public class TitlePageController : MonoBehaviour {

    public Animation anim;
    
    public GameObject _privacyPolicyButton;
	
	void Start () {
        UIEventListener.Get(_privacyPolicyButton).onClick+=OnButtonClick;

        StartCoroutine(OnTitlePageComplete());
	}
	
	void Update () {
	
	}
    void OnButtonClick(GameObject btn)
    {
        string link=Localization.instance.Get("PrivacyPolicy.link");
        Application.OpenURL(link);
    }
    IEnumerator OnTitlePageComplete()
    {
        // The fixed wait runs before isPlaying is checked, so the menu never shows sooner than one
        // second.
        yield return new WaitForSeconds(1.0f);

        while (anim.isPlaying) { 
           yield return null;
        }
        SceneManager.Instance.ShowScene(SceneManager.Scene.Menu);
    }
}
