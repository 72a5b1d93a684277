/*
 * Confirmation popup. Back destroys it without raising anything, while forward raises onComplete
 * with the popup's GameObject and leaves removing it to the listener.
 */
using System.Collections;
using UnityEngine;

namespace ConstructBotsUI
{
	public class PopupAreYouSureController : MonoBehaviour {
		public UIButton _backButton;
		public UIButton _forwardButton;
	
		public UILabel _labelSubhead;
		
		public delegate void WindowEventHandler(GameObject gObj);
		public event WindowEventHandler onComplete;
		
		private void Start()
		{
			EventDelegateHelper helper = _backButton.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += Back;
			
			helper = _forwardButton.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += Forward;
		}
		
		public string selectedPack
		{
			set
			{
				// The label is written at the end of the frame, so a value assigned right after
				// instantiation appears once the popup's labels are ready.
				StartCoroutine(updateLabel(value));
			}
		}
		
		private IEnumerator updateLabel(string pack)
		{
			yield return new WaitForEndOfFrame();
			_labelSubhead.text = pack;
		}
		
		private void Back()
		{
			Destroy(gameObject);
		}
		
		private void Forward()
		{
			onComplete(this.gameObject);
		}
		
	}
}
