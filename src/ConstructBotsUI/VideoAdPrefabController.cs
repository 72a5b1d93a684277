/*
 * Shows a slide-in window whose single button slides it out again and destroys it once the move
 * finishes.
 */
using UnityEngine;
using System.Collections;

namespace ConstructBotsUI
{
	public class VideoAdPrefabController: MonoBehaviour 
	{		
		public UIImageButton _button;
		public float _slideFromY = -1.0f;
		public float _slideFromDuration = 0.5f;

		public float _slideToY = -1.0f;
		public float _slideToDuration = 0.5f;

		// Use this for initialization
		void Start () 
		{
			EventDelegateHelper edh = _button.gameObject.AddComponent<EventDelegateHelper>();
			edh.onClick += CloseWindow;

			// animate on
			Hashtable args = new Hashtable();
			args.Add("Y", _slideFromY);
			args.Add("time", _slideFromDuration);
			// Animates the position from _slideFromY back to where the object was placed.
			iTween.MoveFrom(this.gameObject, args);
		}
	
		void CloseWindow()
		{
			print("CloseWindow()");
			// animate off
			Hashtable args = new Hashtable();
			args.Add("Y", _slideToY);
			args.Add("time", _slideToDuration);
			// When the move ends, iTween calls onSlideComplete on this object by name, so renaming
			// that method stops the Destroy.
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
