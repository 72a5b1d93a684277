/*
 * Help panel that hides its scrollbar, slides in from _slideFromY, and disables touch on every
 * HotSpot while open. Clicking the bar slides it to _slideToY, and when the slide completes,
 * HotSpot touch is re-enabled and the panel is destroyed.
 */
using UnityEngine;
using System.Collections;

namespace ConstructBotsUI {
	public class HelpController : MonoBehaviour {
		public UISprite _bar;
		public UIScrollBar _scrollbar;
		public float _slideFromY = -1;
		public float _slideFromDuration = .5f;
		
		public float _slideToY = -1;
		public float _slideToDuration = .5f;

		void Awake() {
			_scrollbar.gameObject.SetActive(false);
		}

		// Use this for initialization
		void Start () {
			EventDelegateHelper edh = _bar.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += CloseWindow;
			
			Hashtable moveHash = new Hashtable();
			moveHash.Add("Y", _slideFromY);
			moveHash.Add("time", _slideFromDuration);
			iTween.MoveFrom(gameObject, moveHash);
			
			HotSpot.SetAllTouchEnabled(false);
		}
		
		void CloseWindow() {
			transform.parent = null;
			
			Hashtable moveHash = new Hashtable();
			moveHash.Add("Y", _slideToY);
			moveHash.Add("time", _slideToDuration);
			moveHash.Add("onComplete", "onSlideComplete");
			moveHash.Add("onCompleteTarget", gameObject);
			iTween.MoveTo(gameObject, moveHash);
		}
		
		/// <summary>
		/// Re-enables HotSpot touch before destroying the panel, so touch stays off for the whole
		/// slide-out.
		/// </summary>
		void onSlideComplete() {
			HotSpot.SetAllTouchEnabled(true);
			
			Destroy (gameObject);
		}
	}
}
