/*
 * Shows the user agreement window: it slides in from a set height, and tapping the top bar slides
 * it out and destroys it.
 */
using UnityEngine;
using System.Collections;

namespace ConstructBotsUI
{
	public class UserAgreementController : MonoBehaviour 
	{
		public delegate void WindowEventHandler(GameObject gObj);

		public UIScrollBar _scrollbar;
		public UISprite _topBar;
		
		public float _slideFromY = -1;
		public float _slideFromDuration = 0.5f;
	
		public float _slideToY = -1;
		public float _slideToDuration = 0.5f;


		void Awake()
		{
			// The scrollbar starts hidden; nothing in this class turns it back on.
			_scrollbar.gameObject.SetActive(false);
		}

		// Use this for initialization
		void Start () 
		{
			EventDelegateHelper edh = _topBar.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick+= CloseWindow;

			// animate on
			Hashtable args = new Hashtable();
			args.Add("Y", _slideFromY);
			args.Add("time", _slideFromDuration);
			iTween.MoveFrom(this.gameObject, args);
		}
	
		void CloseWindow()
		{
			print("CloseWindow()");
			// animate off
			this.transform.parent = null;

			Hashtable args = new Hashtable();
			args.Add("Y", _slideToY);
			args.Add("time", _slideToDuration);
			args.Add("onComplete", "onSlideComplete");
			args.Add("onCompleteTarget", gameObject);
			iTween.MoveTo(this.gameObject, args);
		}

		void onSlideComplete()
		{
			Destroy(gameObject);
		}
	}
}
