/*
 * Runs a slide-in share bar whose post and save buttons raise onPostBot and onSaveImage. Tapping
 * the bar slides it away and destroys it. Start slides it in from a set height, and the post
 * button gets a click handler only when online.
 */
using UnityEngine;
using System.Collections;

namespace ConstructBotsUI
{
	public class ShareBotController: MonoBehaviour 
	{
		public delegate void WindowEventHandler(GameObject gObj);
		public event WindowEventHandler onPostBot;
		public event WindowEventHandler onSaveImage;
		
		public UISprite _bar;
		public UIImageButton _buttonPostBot;
		public UIImageButton _buttonSaveImage;
		
		public float _slideFromY = -4.0f;
		public float _slideFromDuration = 0.5f;

		public float _slideToY = -2.0f;
		public float _slideToDuration = 0.5f;

		// Use this for initialization
		void Start () 
		{
			EventDelegateHelper edh = _bar.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += Back;

			if(!DataManager.Instance.isOffline)
			{
				edh = _buttonPostBot.gameObject.AddComponent<EventDelegateHelper>();
				edh.onClick += PostBot;
			}
			else
			{
				// disable button press entirely if we are offline
				_buttonPostBot.isEnabled = false;
			}

			edh = _buttonSaveImage.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += SaveImage;


			// animate on
			Hashtable args = new Hashtable();
			// MoveFrom starts the object at this Y and moves it to where it was placed, over the
			// given time in seconds.
			args.Add("Y", _slideFromY);
			args.Add("time", _slideFromDuration);
			iTween.MoveFrom(this.gameObject, args);
		}
		
		/// <summary>
		/// Only toggles the button's enabled state; the click handlers attached in Start stay as
		/// they are.
		/// </summary>
		public void EnablePostButton( bool enabled )
		{
			_buttonPostBot.isEnabled = enabled;
		}
		
		public void EnableSaveButton( bool enabled )
		{
			_buttonSaveImage.isEnabled = enabled;
		}
		
		void Back()
		{
			// animate off
			Hashtable args = new Hashtable();
			args.Add("Y", _slideToY);
			args.Add("time", _slideToDuration);
			// When the move ends, iTween calls onSlideComplete by name on this object, which
			// destroys it.
			args.Add("onComplete", "onSlideComplete");
			args.Add("onCompleteTarget", gameObject);
			iTween.MoveTo(this.gameObject, args);
		}		
		
		void PostBot()
		{
			if(onPostBot != null)
			{
				onPostBot(this.gameObject);
			}
		}		

		void SaveImage()
		{
			if(onSaveImage != null)
			{
				onSaveImage(this.gameObject);
			}
		}

		void onSlideComplete()
		{
			Destroy(gameObject);
		}
	}
}
