using UnityEngine;

namespace ConstructBotsUI
{
	/*
	 * This class sends events to react to the button being pressed/clicked
	 **/
	public class EventDelegateHelper : MonoBehaviour
	{
		public delegate void ClickHandler();
		public ClickHandler onClick;
		
		// Use this for initialization
		private void Start ()
		{
		
		}
		
		/// <summary>
		/// NGUI sends OnClick to this object. The click is passed to subscribers and ignored when
		/// there are none.
		/// </summary>
		private void OnClick()
		{
			if(onClick != null)
			{
				onClick();
			}
		}
	}
}
