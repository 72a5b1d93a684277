/*
 * Intro panel with two buttons that reports which one was clicked through ScannerIntroEvent,
 * passing itself so the listener can unsubscribe and close it.
 */
using UnityEngine;

public class ScannerIntroController : MonoBehaviour {
	
	public enum ScannerEventType { ScanSelected, WhatAreCodesSelected };
	
	public delegate void ScannerIntroHandler (ScannerIntroController controller, ScannerEventType type);
	public event ScannerIntroHandler ScannerIntroEvent;
	
	public GameObject scanButton;
	public GameObject whatAreCodes;
	
	// Use this for initialization
	public void Start () {
		UIEventListener.Get(scanButton).onClick += OnButtonClick;
		UIEventListener.Get(whatAreCodes).onClick += OnButtonClick;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Clicks from any other object are ignored.
	/// </summary>
	void OnButtonClick(GameObject go){
		if(go == scanButton){
			dispatchEvent(ScannerEventType.ScanSelected);
		} else if(go == whatAreCodes){
			dispatchEvent(ScannerEventType.WhatAreCodesSelected);
		}
	}
	
	/// <summary>
	/// Removes the handlers Start added, so clicks stop reaching this controller once it is
	/// destroyed.
	/// </summary>
	void OnDestroy(){
		UIEventListener.Get(scanButton).onClick -= OnButtonClick;
		UIEventListener.Get(whatAreCodes).onClick -= OnButtonClick;
	}
	
	/// <summary>
	/// With no subscriber the click is dropped.
	/// </summary>
	private void dispatchEvent(ScannerEventType type){
		if(ScannerIntroEvent != null){
			ScannerIntroEvent(this, type);
		}
	}
}
