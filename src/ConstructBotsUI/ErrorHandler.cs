/**
 * Class to handle the pop-up error windows.  Use it like this:
*
*	using ConstructBotsUI;
*
*	ErrorHandler.DisplayError( "RateLimitExceeded" );
 * */
using UnityEngine;
using System.Collections;

namespace ConstructBotsUI
{
	public class ErrorHandler : MonoBehaviour
	{
		/// <summary>
		/// Static copies of the inspector values, filled in by Start, so the static DisplayError
		/// methods can reach them.
		/// </summary>
		private static GameObject _errorWindow = null;
		public GameObject _windowInstance = null;
		public Vector3 _windowErrorPosition = new Vector3(0,0, -100f);
		private static Vector3 _errorPosition;
		private static ErrorHandler _instance;
		/// <summary>
		/// Static backing field: setting TargetTransform on any instance changes the parent used by
		/// every DisplayError call.
		/// </summary>
		private static Transform _targetTransform;
		
		public Transform TargetTransform
		{
			get
			{
				return _targetTransform;
			}
			
			set
			{
				_targetTransform = value;
			}
		}
		
		private void Start ()
		{
			if (_instance == null)
			{
				_instance = this;
				_errorWindow = _windowInstance;
				_errorPosition = _windowErrorPosition;
			}
			else
			{
				throw( new System.Exception("Only one ErrorHandler should be instantiated.") );
			}
		}
		
		/// <summary>
		/// Creates the window under parent through PanelUtil and then overrides its position with
		/// the configured error position. The text is set later, by updateText.
		/// </summary>
		public GameObject GetErrorWindow(string message, Transform parent)
		{
			GameObject errorWindow = PanelUtil.instance.instantiateAndScalePanel(_errorWindow, parent);
			PrefabList.instance.LocalizeTextInGameObject(errorWindow);
			ErrorController controller = errorWindow.GetComponent<ErrorController>();
			
			errorWindow.transform.localPosition = _errorPosition;
			StartCoroutine(updateText(controller, message));
			return errorWindow;
		}
		
		/// <summary>
		/// The message is set only after the end of the current frame, so the caller gets the
		/// window back before its text changes.
		/// </summary>
		private IEnumerator updateText(ErrorController controller, string message)
		{
			yield return new WaitForEndOfFrame();
			controller.message = message;
		}

		/// <summary>
		/// Uses TargetTransform if it is set, otherwise the transform of the first
		/// ErrorHandlerTarget found in the scene, and throws if neither exists. Start must have run
		/// first, since this calls through the static instance.
		/// </summary>
		public static GameObject DisplayError(string messageKey)
		{
			Transform target = _targetTransform;
			GameObject errorWindow = null;
			if(target == null)
			{
				ErrorHandlerTarget errorTarget = FindObjectOfType(typeof(ErrorHandlerTarget)) as ErrorHandlerTarget;
				if(errorTarget == null)
				{
					errorWindow = null;
					throw( new System.Exception("No ErrorHandlerTarget component found in the current scene.") );
				}
				target = errorTarget.gameObject.transform;
			}
			
			if(target == null)
			{
				print ("WARNING: no transform available for DisplayError(" + messageKey + ")");
			}
			else
			{
				errorWindow = _instance.GetErrorWindow( Localization.instance.Get(messageKey), target);
			}
			return errorWindow;
		}

		/// <summary>
		/// Works like the one-argument form, but the localized text is a format string filled with
		/// data. A text of Wait {0} seconds with data 30 shows Wait 30 seconds.
		/// </summary>
		public static GameObject DisplayError(string messageKey, string[] data)
		{
			Transform target = _targetTransform;
			GameObject errorWindow = null;
			if(target == null)
			{
				ErrorHandlerTarget errorTarget = FindObjectOfType(typeof(ErrorHandlerTarget)) as ErrorHandlerTarget;
				if(errorTarget == null)
				{
					errorWindow = null;
					throw( new System.Exception("No ErrorHandlerTarget component found in the current scene.") );
				}
				target = errorTarget.gameObject.transform;
			}
			
			if(target == null)
			{
				print ("WARNING: no transform available for DisplayError(" + messageKey + ")");
			}
			else
			{
				errorWindow = _instance.GetErrorWindow(string.Format(Localization.instance.Get(messageKey), data), target);
			}
			return errorWindow;
		}
	}
}
