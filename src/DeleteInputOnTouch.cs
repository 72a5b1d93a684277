using UnityEngine;

/// <summary>
/// Clears the attached UIInput whenever its object is clicked.
/// </summary>
public class DeleteInputOnTouch : MonoBehaviour {

	private UIInput input;
	// Use this for initialization
	void Start () {
		// Needs a UIInput on the same object.
		input = gameObject.GetComponent<UIInput>();
		UIEventListener.Get(gameObject).onClick += OnButtonPress;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void OnButtonPress(GameObject go)
	{
		input.text = string.Empty;
	}
	
	private void OnDestroy()
	{
		UIEventListener.Get(gameObject).onClick -= OnButtonPress;	
	}
}
