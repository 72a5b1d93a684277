/*
 * Confirms a bot reset. OK resets the bot through the scene script and hides the dialog, Cancel
 * only hides it, and presses on the background do nothing. Start wires all three targets and sets
 * the label from message, and OnDestroy unsubscribes them, skipping any that are null.
 */
using UnityEngine;

public class ConfirmDialog : MonoBehaviour {
	
	public BuildBotSceneScript sceneScript;
	public string message;
	public GameObject cancelButton;
	public GameObject okButton;
	public GameObject background;
	public UILabel label;
	
	// Use this for initialization
	void Start () {
		SetupButton(okButton);
		SetupButton(cancelButton);
		SetupButton(background);
		label.text = message;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Acts on release only, so pressing and holding a button triggers nothing.
	/// </summary>
	void OnButtonPress (GameObject go, bool isDown) {
		if (!isDown) {
			if (go == okButton) {
				sceneScript.ResetBot();
				sceneScript.HideDialog();
			} else if (go == cancelButton) {
				sceneScript.HideDialog();
			} else if (go == background) {
			}
		}
	}
	
	void SetupButton(GameObject btn) {
		UIEventListener.Get(btn).onPress += OnButtonPress;
	}
	
	void CleanupButton(GameObject btn) {
		if (btn == null) {
			return;
		}
		UIEventListener.Get(btn).onPress -= OnButtonPress;
	}
	
	void OnDestroy () {
		CleanupButton(okButton);
		CleanupButton(cancelButton);
		CleanupButton(background);
	}
}
