/*
 * A bar that slides in from below when started, slides away and destroys itself when the bar is
 * tapped, and raises onRegister when the button is tapped.
 */
using System.Collections;
using UnityEngine;

namespace ConstructBotsUI
{
	public class NeedAccountController : MonoBehaviour
	{
		public event WindowEventHandler onRegister;
		
		public UIImageButton _button;
		
		public UISprite _bar;
		
		public float _slideFromY = -4f;
		
		public float _slideFromDuration = 0.5f;
		
		public float _slideToY = -2f;
		
		public float _slideToDuration = 0.5f;
		
		private void Start()
		{
			EventDelegateHelper eventDelegateHelper = _bar.gameObject.AddComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick += Back;
			eventDelegateHelper = _button.gameObject.AddComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick += Register;
			Hashtable args = new Hashtable();
			args.Add("Y", _slideFromY);
			args.Add("time", _slideFromDuration);
			// MoveFrom animates from Y -4 back to the panel's current position over 0.5 s.
			iTween.MoveFrom(base.gameObject, args);
		}
		
		private void Back()
		{
			Hashtable args = new Hashtable();
			args.Add("Y", _slideToY);
			args.Add("time", _slideToDuration);
			// iTween calls onSlideComplete by name on this object once the move ends, which
			// destroys the panel.
			args.Add("onComplete", "onSlideComplete");
			args.Add("onCompleteTarget", base.gameObject);
			iTween.MoveTo(base.gameObject, args);
		}
		
		private void Register()
		{
			onRegister(base.gameObject);
		}
		
		private void onSlideComplete()
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		
		public delegate void WindowEventHandler(GameObject gObj);
	}
}
