/*
 * Credits panel that slides in from _slideFromY on Start. Clicking the bar slides it to _slideToY
 * and then destroys it.
 */
using UnityEngine;
using System.Collections;

namespace ConstructBotsUI {
	public class CreditsController : MonoBehaviour {
		public UISprite _bar;
		public float _slideFromY = -1;
		public float _slideFromDuration = .5f;
		
		public float _slideToY = -1;
		public float _slideToDuration = .5f;
		
		// Use this for initialization
		void Start () {
			EventDelegateHelper edh = _bar.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += CloseWindow;
			
			Hashtable moveHash = new Hashtable();
			moveHash.Add("Y", _slideFromY);
			moveHash.Add("time", _slideFromDuration);
			iTween.MoveFrom(gameObject, moveHash);
		}
		
		/// <summary>
		/// iTween calls "onSlideComplete" by name on the onCompleteTarget object once the move
		/// ends, so that method name must stay in step with this string.
		/// </summary>
		void CloseWindow() {
			print ("CloseWindow()");
			transform.parent = null;
			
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
	}
}
