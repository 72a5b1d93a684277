/*
 * Error panel that slides in from _slideFromY, shows the stored message and button label, and
 * slides out to _slideToY before destroying itself. Either the button or the header button closes
 * it.
 */
using UnityEngine;
using System.Collections;

namespace ConstructBotsUI {
	public class ErrorController : MonoBehaviour {
		public UIImageButton _button;
		public GameObject _headerButton;
		public UILabel _labelHeader;
		public UILabel _labelReason;
		public float _slideFromY = -1;
		public float _slideFromDuration = .5f;
		
		public float _slideToY = -1;
		public float _slideToDuration = .5f;
		string _message = string.Empty;
		string _buttonLabel = string.Empty;
		
		/// <summary>
		/// Stores the text for Start and also writes it to the label at once, so it can be set
		/// before or after Start.
		/// </summary>
		public string message {
			set {
				_message = value;
				_labelReason.text = value;
			}
		}
		
		/// <summary>
		/// Only stored. It reaches the button label in Start, so it must be set before Start runs.
		/// </summary>
		public string buttonLabel {
			set {
				_buttonLabel = value;
			}
		}

		// Use this for initialization
		void Start () {
			print ("show error pane");
			EventDelegateHelper edh = _button.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += CloseWindow;
			
			_labelHeader.text = "ERROR";
			_labelReason.text = _message;
			_button.GetComponentInChildren<UILabel>().text = _buttonLabel;
			
			// Plain assignment replaces any onClick handler already on the header button, unlike
			// the += used for the main button.
			UIEventListener.Get(_headerButton).onClick = OnButtonClick;
			
			Hashtable moveHash = new Hashtable();
			moveHash.Add("Y", _slideFromY);
			moveHash.Add("time", _slideFromDuration);
			iTween.MoveFrom(gameObject, moveHash);
		}
		
		void CloseWindow() {
			print ("CloseWindow()");
			
			Hashtable moveHash = new Hashtable();
			moveHash.Add("Y", _slideToY);
			moveHash.Add("time", _slideToDuration);
			moveHash.Add("onComplete", "onSlideComplete");
			moveHash.Add("onCompleteTarget", gameObject);
			iTween.MoveTo(gameObject, moveHash);
		}
		
		void onSlideComplete() {
			Destroy (gameObject);
		}
		
		void OnButtonClick(GameObject go) {
			CloseWindow();
		}
	}
}
