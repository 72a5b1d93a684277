/*
 * Short-lived message panel: Make creates it under a parent with a text, and after a delay it
 * either asks listeners for the next panel or hides and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerActivityNotification : PanelAbstract {

	public UILabel _messageLabel;	
	public float _showDelay = 1;
	
	public float ShowDelay { set { _showDelay = value; }}
	
	// Use this for initialization
	IEnumerator Start () {
		// A delay of zero or less leaves the panel up until Hide is called; Start reads the delay
		// once, so ShowDelay has to be set before the first frame.
		if(_showDelay <= 0){
			yield break;
		}
		
		yield return new WaitForSeconds(_showDelay);
		if(GetHasPanelStateChangeEvent()){
			
			dispatchPanelStateEvent(PanelState.NextPanelRequested);
			
		} else {
			
			Hide();
			
		}
		
	}
	
	/// <summary>
	/// Hooks its own listener before hiding, so the object is destroyed once the base panel reports
	/// Hidden.
	/// </summary>
	public void Hide () {
		PanelStateChangeEvent += HandlePanelStateChangeEvent;
		base.Hide();
	}
	
	void HandlePanelStateChangeEvent(object source, PanelState state){
		
		if(state == PanelState.Hidden){			
			//remove listener
			PanelStateChangeEvent -= HandlePanelStateChangeEvent;			
			Destroy(gameObject);
		}	
	}
	
	public void Init(string msg) {
		_messageLabel.text = msg;		
		Init();	
	}

	public static ServerActivityNotification Make(string msg, Vector3 offsetPos, Transform parent){
		GameObject instance = Instantiate(ConstructBotsUI.PrefabList.instance.serverActivityPrefab) as GameObject;
		Vector3 originalScale = instance.transform.localScale;
		Quaternion originalRot = instance.transform.localRotation;
		Vector3 originalLocalPos = instance.transform.localPosition;
		originalLocalPos += offsetPos;
		
		ServerActivityNotification notification = instance.GetComponent<ServerActivityNotification>();
		
		// Setting parent keeps the world pose, so the prefab's local scale, rotation and offset
		// position were saved first and are written back after.
		instance.transform.parent = parent;
		
		notification.Init(msg);
		
		instance.transform.localScale = originalScale;	
		instance.transform.localPosition = originalLocalPos;
		instance.transform.localRotation = originalRot;
		
		return notification;
	}
}
