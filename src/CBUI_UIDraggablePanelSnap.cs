/*
 * Snaps a vertical UIDraggablePanel so that one child UILabel lines up with a stop marker. Init
 * hooks the panel's drag-finished callback, which sets a flag that FixedUpdate polls until
 * vertical momentum falls below 0.02. Then the momentum is zeroed, the label closest in y to the
 * cached stop position is chosen, and every label is tweened by the same y offset. The last
 * tween's completion raises SnapDragPanelChangeEvent with the chosen item. Init must run before
 * dragging, since it fills the panel and label references that FixedUpdate and FindClosestItem
 * read.
 */
using UnityEngine;
using System.Collections;

public delegate void CBUI_SnapDragPanelHandler(object source, GameObject selectedItem);


[RequireComponent(typeof(UIDraggablePanel))]
public class CBUI_UIDraggablePanelSnap : MonoBehaviour {
	
	public Transform stopAreaTransform;
	
	// Event
	public event CBUI_SnapDragPanelHandler SnapDragPanelChangeEvent;
	
	// Accessors.
	public GameObject selectedItem {
		get { return _selectedItem; }
	}
	
	// Private members.
	Vector3 _stopAreaPosition;
	UIDraggablePanel _dragPanel;
	UILabel[] _items;
	
	bool _checkingMomentum;
	GameObject _selectedItem;
	
	
	/// <summary>
	/// Forces the panel settings the snap depends on, caches the stop position once, and collects
	/// the labels to snap between. Moving stopAreaTransform after this has no effect. There must be
	/// at least one UILabel child, or reading the first item fails.
	/// </summary>
	public void Init(){
		_dragPanel = gameObject.GetComponent<UIDraggablePanel>();
		_dragPanel.onDragFinished = OnDragFinished;
		
		if(_dragPanel.restrictWithinPanel) {
			Debug.LogWarning("the UIDraggablePanel's restrictWithinPanel setting was set to true." +
			                 "the UIDraggablePanelSnap component needs it to be set to false to work correctly." +
			                 "if you're wondering why you cannot get that to stay 'true'... this is why. :)");
			_dragPanel.restrictWithinPanel = false;
		}
		if(_dragPanel.dragEffect != UIDraggablePanel.DragEffect.Momentum) {
			Debug.LogWarning("You have tried setting the UIDraggablePanel's dragEffect to something" +
			                 "other than 'UIDraggablePanel.DragEffect.Momentum'.  This has been corrected." +
			                 "You're welcome.  Sincerely, UIDraggablePanelSnap");
			_dragPanel.dragEffect = UIDraggablePanel.DragEffect.Momentum;
		}
		
		_stopAreaPosition = stopAreaTransform.position;
		
		_items = gameObject.GetComponentsInChildren<UILabel>();
		_selectedItem = _items[0].gameObject;
	}
	
	
	void FixedUpdate() {
		if(_checkingMomentum) {
			if(Mathf.Abs(_dragPanel.currentMomentum.y) < 0.02f) {
				// Clears the leftover momentum so the panel stops drifting while the tweens move
				// the items.
				_dragPanel.currentMomentum = Vector3.zero;
				_checkingMomentum = false;
				FindClosestItem();
			}
		}
	}
	
	void OnDragFinished() {
		_checkingMomentum = true;
	}
	
	
	void FindClosestItem() {
		GameObject theClosestItem = null;
		// The null check below always takes the first item, so this start value only matters as a
		// placeholder.
		float y = float.MaxValue;
		
		foreach(UILabel item in _items) {
			GameObject tempItem = item.gameObject;
			
			// Signed offset that will be applied to every item. For example, a stop at y=0 and an
			// item at y=-0.3 give 0.3, so all items move up by 0.3. The strict comparison keeps
			// the earlier item on ties.
			float tempY = _stopAreaPosition.y - tempItem.transform.position.y;
			if(theClosestItem == null ||
			   (Mathf.Abs(tempY) < Mathf.Abs(y))) {
				theClosestItem = tempItem;
				y = tempY;
			}
		}
		_selectedItem = theClosestItem;
		
		// One hashtable is shared by all the tweens. The completion keys are added just before the
		// last call, so only the final tween calls OnSlideComplete, and only once.
		Hashtable hash = new Hashtable();
		hash.Add("y", y);
		hash.Add("time", 1.0f);
		hash.Add("delay", 0);
		
		for(int i = 0; i < _items.Length; i++)
		{
			UILabel item = _items[i];
			
			if(i == _items.Length - 1) {
				hash.Add("oncomplete", "OnSlideComplete");
				hash.Add("oncompletetarget", gameObject);
			}
			iTween.MoveBy(item.gameObject, hash);
		}
	}
	
	void OnSlideComplete() {
		SnapDragPanelChangeEvent(this, selectedItem);
	}
}
