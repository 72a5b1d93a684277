/*
 * Singleton helper that creates panels under a parent and moves panels along x with iTween.
 * instantiateAndScalePanel instantiates a prefab, resets its scale, applies an offset and
 * localizes its labels through PrefabList. slideOutToAndDestroy tweens a panel away and destroys
 * it when the move completes; it tracks at most one such panel at a time.
 */
using UnityEngine;
using System.Collections;


namespace ConstructBotsUI
{
	public class PanelUtil : MonoBehaviour
	{
		public float _slideFromX = 1f;
		public float _slideFromDuration = .5f;
		
		public float _slideToX = 4f;
		public float _slideToDuration = .5f;
		
		public Vector3 _panelOffset = new Vector3(0, 0, -50);
		
		private GameObject _currentSlidingGameObject;
		private static PanelUtil _instance;
		
		public static PanelUtil instance
		{
			get
			{
				return _instance;
			}
		}
		
		private void Start ()
		{
			if(_instance == null)
			{
				_instance = this;
			}
			else
			{
				throw(new System.Exception("There should only be one instance of PanelUtil"));
			}
		}
		
		public void closePanel(GameObject gObj)
		{
			closePanel(gObj, _instance._slideToX, _instance._slideToDuration);
			
		}
		
		public void closePanel(GameObject gObj, float slideToX, float slideToDuration)
		{
			slideOutToAndDestroy(slideToX, slideToDuration, gObj);
		}
		
		public GameObject instantiateAndScalePanel(GameObject originalObject, Transform parentPanel)
		{
			return instantiateAndScalePanel(originalObject, parentPanel, _panelOffset);
		}
		
		public GameObject instantiateAndScalePanel(GameObject originalObject, Transform parentPanel, Vector3 positionOffset)
		{
			
			GameObject instance = Instantiate(originalObject) as GameObject;
			// The parent is set first, so the scale of one and the offset are local to
			// parentPanel; the default offset is z -50.
			instance.transform.parent = parentPanel;
			instance.transform.localScale = Vector3.one;
			instance.transform.localPosition = positionOffset;
			PrefabList.instance.LocalizeTextInGameObject(instance);

			return instance;
		}
				
		public void slideInFrom(float originalX, float duration, GameObject target)
		{
			Hashtable slideArgs = new Hashtable();
			slideArgs.Add("x", originalX);
			slideArgs.Add("time", duration);
			iTween.MoveFrom(target, slideArgs);
			
		}
			
		public void slideOutToAndDestroy(float destinationX, float duration, GameObject target)
		{
			// A panel that is still sliding out is destroyed at once, so only one panel is ever
			// tracked for the completion callback.
			if(_currentSlidingGameObject != null)
			{
				destroyCurrentSlidingGameObject();
			}
			Hashtable slideArgs = new Hashtable();
			slideArgs.Add("x", destinationX);
			slideArgs.Add("time", duration);
			// iTween calls destroyCurrentSlidingGameObject by name on this GameObject when the
			// move ends, so renaming that method stops the cleanup.
			slideArgs.Add("onComplete","destroyCurrentSlidingGameObject");
			slideArgs.Add("onCompleteTarget", gameObject);
			
			iTween.MoveTo(target, slideArgs);
			_currentSlidingGameObject = target;
		}
		
		public void slideOutTo(float destinationX, float duration, GameObject target)
		{
			Hashtable slideArgs = new Hashtable();
			slideArgs.Add("x", destinationX);
			slideArgs.Add("time", duration);
			
			iTween.MoveTo(target, slideArgs);
		}
		
		public void destroyCurrentSlidingGameObject()
		{
			if(_currentSlidingGameObject != null)
			{
				Destroy (_currentSlidingGameObject);
			}
			_currentSlidingGameObject = null;
		}
		
		
	}
}
