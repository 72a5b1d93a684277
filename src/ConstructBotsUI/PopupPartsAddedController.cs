/*
 * Parts-added popup whose forward button raises onComplete with this GameObject. It does not
 * destroy itself.
 */
using UnityEngine;

namespace ConstructBotsUI
{
	public class PopupPartsAddedController : MonoBehaviour {
		public UIButton _forwardButton;

		public delegate void WindowEventHandler(GameObject gObj);
		public event WindowEventHandler onComplete;
		
		private void Start()
		{
			EventDelegateHelper helper = _forwardButton.gameObject.AddComponent<EventDelegateHelper>();
			helper.onClick += Forward;
		}
		
		private void Forward()
		{
			onComplete(this.gameObject);
		}
	}
}
