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
			Hashtable hashtable = new Hashtable();
			hashtable.Add("Y", _slideFromY);
			hashtable.Add("time", _slideFromDuration);
			iTween.MoveFrom(base.gameObject, hashtable);
		}
		
		private void Back()
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("Y", _slideToY);
			hashtable.Add("time", _slideToDuration);
			hashtable.Add("onComplete", "onSlideComplete");
			hashtable.Add("onCompleteTarget", base.gameObject);
			iTween.MoveTo(base.gameObject, hashtable);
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
