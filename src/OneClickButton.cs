/*
 * Blocks repeat clicks: each click disables the button's collider, and the image button when
 * present, then a coroutine turns the collider back on after _waitTime seconds.
 */
using System.Collections;
using UnityEngine;

public class OneClickButton : MonoBehaviour {
    public UIImageButton imageButton;

    public float _waitTime = 1;

    // Use this for initialization
	void Start () {
        UIEventListener.Get(gameObject).onClick += onClick;
        // Looked up in Start, replacing any value set in the inspector.
        imageButton = gameObject.GetComponent<UIImageButton>();
	}

    private void onClick(GameObject go) {
        if (imageButton != null) 
            imageButton.isEnabled = false;
        collider.enabled = false;
        StartCoroutine(EnableAfterWait(_waitTime));
    }

    private IEnumerator EnableAfterWait(float time) {
        yield return new WaitForSeconds(time);
        collider.enabled = true;
    }

    private void Destroy() {
        StopAllCoroutines();
        UIEventListener.Get(gameObject).onClick -= onClick;
    }

}
