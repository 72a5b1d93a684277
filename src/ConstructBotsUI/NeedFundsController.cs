/*
 * A bar that slides in on Start, raises onViewProductCodes when its button is tapped, and slides
 * away and destroys itself when the bar is tapped.
 */
using System.Collections;
using UnityEngine;

namespace ConstructBotsUI
{
	public class NeedFundsController : MonoBehaviour
	{
		public event WindowEventHandler onViewProductCodes;
		
		public UIImageButton _button;
		
		public UISprite _bar;
		
		public float _slideFromY = -1f;
		
		public float _slideFromDuration = 0.5f;
		
		public float _slideToY = -1f;
		
		public float _slideToDuration = 0.5f;
		
		private void Start()
		{
			EventDelegateHelper eventDelegateHelper = _button.gameObject.AddComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick += ViewProductCodes;
			eventDelegateHelper = _bar.gameObject.AddComponent<EventDelegateHelper>();
			eventDelegateHelper.onClick += CloseWindow;
			Hashtable args = new Hashtable();
			args.Add("Y", _slideFromY);
			args.Add("time", _slideFromDuration);
			// MoveFrom starts the panel at Y -1 and animates it back to where it was placed, over
			// 0.5 s.
			iTween.MoveFrom(base.gameObject, args);
		}
		
		private void CloseWindow()
		{
			Hashtable args = new Hashtable();
			args.Add("Y", _slideToY);
			args.Add("time", _slideToDuration);
			// The completion callback is found by its name on this object, so renaming
			// onSlideComplete would leave the panel in the scene.
			args.Add("onComplete", "onSlideComplete");
			args.Add("onCompleteTarget", base.gameObject);
			iTween.MoveTo(base.gameObject, args);
		}
		
		private void ViewProductCodes()
		{
			onViewProductCodes(base.gameObject);
		}
		
		private void onSlideComplete()
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		
		public delegate void WindowEventHandler(GameObject gObj);
	}
}
