/*
 * Turns clicks on the submit button or the what-are-codes link into one event that says which was
 * pressed, after capturing the label's current text as the code.
 */
using UnityEngine;

public class CodeEntryController : MonoBehaviour
{
	public delegate void CodeEntryHandler(CodeEntryController controller, CodeEventType eventType);

	public enum CodeEventType
	{
		CodeSelected,
		WhatAreCodesSelected
	}
	
	public GameObject button;
	public UILabel codeLabel;
	public GameObject whatAreCodes;
	
	private string _code = string.Empty;
	
	public event CodeEntryHandler CodeEnteredEvent;
	
	public string Code {
		get {
			return _code;
		}
	}

	// Use this for initialization
	void Start ()
	{
		// Both objects share one handler, which tells them apart by the clicked GameObject.
		UIEventListener.Get(button).onClick += OnButtonClick;
		UIEventListener.Get(whatAreCodes).onClick += OnButtonClick;
	}

	private void OnButtonClick(GameObject go)
	{		
		// The code is captured on either click, so Code is current even after the help link.
		_code = codeLabel.text.ToString();
		
		if(go == button) {
			dispatchEvent(CodeEventType.CodeSelected);
		}
		else if(go == whatAreCodes) {
			dispatchEvent(CodeEventType.WhatAreCodesSelected);
		}		
	}
	
	private void dispatchEvent(CodeEventType type)
	{
		// With no listeners the click is dropped.
		if(CodeEnteredEvent != null) {
			CodeEnteredEvent(this, type);
		}
	}

	private void OnDestroy()
	{
		UIEventListener.Get(button).onClick -= OnButtonClick;
		UIEventListener.Get(whatAreCodes).onClick -= OnButtonClick;
	}

	public void HideButton()
	{
		button.SetActive(false);
	}
	
	public void ShowButton()
	{
		button.SetActive(true);
	}

}
