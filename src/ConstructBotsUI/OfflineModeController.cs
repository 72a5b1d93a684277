/*
 * Slides this panel in from _slideFromY when it starts. When the button or the bar is clicked, it
 * slides the panel to _slideToY and then destroys it.
 */
using System.Collections;
using UnityEngine;

namespace ConstructBotsUI
{
	public class OfflineModeController  : MonoBehaviour {
		public UIImageButton _button;
		public UISprite _bar;
		
		public float _slideFromY = -4.0f;
		public float _slideFromDuration = 0.5f;
		
		public float _slideToY = -2.0f;
		public float _slideToDuration = 0.5f;

		private void Start()
		{
			// end screen - back buttons
			EventDelegateHelper helper = _button.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += Back;
			
			// The bar is a second click target for the same Back action as the button.
			helper = _bar.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += Back;
			
			// offline settings starting position
			Hashtable hash = new Hashtable();
			hash.Add("Y", _slideFromY);
			hash.Add("time", _slideFromDuration);
			iTween.MoveFrom(gameObject, hash);
		}
		
		private void Back()
		{
			Hashtable hash = new Hashtable();
			hash.Add("Y", _slideToY);
			hash.Add("time", _slideToDuration);
			// iTween calls onSlideComplete by name on gameObject when the move ends, so the method
			// can stay private, but renaming it stops the panel from being destroyed.
			hash.Add("onComplete", "onSlideComplete");
			hash.Add("onCompleteTarget", gameObject);
			iTween.MoveTo(gameObject, hash);
		}
		
		private void onSlideComplete()
		{
			Destroy(gameObject);
		}
	}
}
