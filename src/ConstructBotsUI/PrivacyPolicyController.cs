/*
 * Privacy policy panel that slides in on start and opens the localized policy link when the link
 * label is clicked. When the top bar is clicked, it slides out and then destroys itself.
 */
using System.Collections;
using UnityEngine;

namespace ConstructBotsUI
{
	public class PrivacyPolicyController : MonoBehaviour {
		
		public UISprite _topBar;
		public UILabel _link;
		public UIScrollBar _scrollbar;
		
		public float _slideFromY = -4.0f;
		public float _slideFromDuration = 0.5f;
		
		public float _slideToY = -2.0f;
		public float _slideToDuration = 0.5f;

		private void Awake() 
		{
			_scrollbar.gameObject.SetActive(false);
		}
		
		private void Start()
		{
			// RTD buttons
			EventDelegateHelper helper = _topBar.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += CloseWindow;
			
			helper = _link.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += Link;
			
			// slide from RTD starting position
			Hashtable hash = new Hashtable();
			hash.Add("Y", _slideFromY);
			hash.Add("time", _slideFromDuration);
			iTween.MoveFrom(gameObject, hash);
		}						
				
		private void CloseWindow()
		{
			print("CloseWindow()");
			// Detached so the panel is no longer a child of the screen that opened it, and it
			// survives that screen being destroyed while it slides out.
			transform.parent = null;
			Hashtable hash = new Hashtable();
			hash.Add("Y", _slideToY);
			hash.Add("time", _slideToDuration);
			hash.Add("onComplete", "onSlideComplete");
			hash.Add("onCompleteTarget", gameObject);
			iTween.MoveTo(gameObject, hash);
		}
		
		private void onSlideComplete()
		{
			Destroy(gameObject);
		}
		
		private void Link()
		{
			// The URL is read from the localization table, so each language can point to its own
			// page.
			string link = Localization.instance.Get("PrivacyPolicy.link");
			Application.OpenURL(link);
		}
	}
}
