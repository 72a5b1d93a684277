/*
 * Snaps a vertically dragged panel so the item nearest a stop marker lines up with it. Init hooks
 * the panel's drag-finished callback, which sets a flag; FixedUpdate then waits for vertical
 * momentum to die down, FindClosestItem picks the item and tweens every item by the same offset,
 * and the last tween's completion raises SnapDragPanelChangeEvent with the chosen item.
 */
using UnityEngine;
using System.Collections;
public delegate void SnapDragPanelHandler(UIDraggablePanelSnap source, GameObject selectedItem);

[RequireComponent (typeof (UIDraggablePanel))]
public class UIDraggablePanelSnap : MonoBehaviour {

    public Transform stopAreaTransform;
    Vector3 _stopAreaPosition;
    UIDraggablePanel _dragPanel;
    UIDragPanelContents[] _items;

    bool _checkingMomentum;
    GameObject _selectedItem;
    public GameObject selectedItem {
        get { return _selectedItem; }
    }

    public event SnapDragPanelHandler SnapDragPanelChangeEvent;

	/// <summary>
	/// Must run before any drag, since it registers the callback that starts snapping; it forces
	/// momentum dragging and unrestricted bounds, and needs at least one UIDragPanelContents child
	/// for _items[0].
	/// </summary>
	public void  Init(){
        _dragPanel = gameObject.GetComponent<UIDraggablePanel>();
        _dragPanel.onDragFinished = OnDragFinished;
        if (_dragPanel.restrictWithinPanel) {
            Debug.LogWarning("the UIDraggablePanel's restrictWithinPanel setting was set to true." +
                              "the UIDraggablePanelSnap component needs it to be set to false to work correctly." +
                              "if you're wondering why you cannot get that to stay 'true'... this is why. :)");
            _dragPanel.restrictWithinPanel = false;
        }
        if (_dragPanel.dragEffect != UIDraggablePanel.DragEffect.Momentum) {
            Debug.LogWarning("You have tried setting the UIDraggablePanel's " +
                              "dragEffect to somethingother than 'UIDraggablePanel.DragEffect.Momentum'.  " +
                              "This has been corrected." +
                              "You're welcome.  Sincerely, UIDraggablePanelSnap");
            _dragPanel.dragEffect = UIDraggablePanel.DragEffect.Momentum;
        }

        // The stop position is captured once here, so moving the marker later has no effect.
        _stopAreaPosition = stopAreaTransform.position;
        _items = gameObject.GetComponentsInChildren<UIDragPanelContents>();
        _selectedItem = _items[0].gameObject;
	}

    void FixedUpdate(){
        if (_checkingMomentum) {
            // Below 0.02 the leftover momentum is cleared so the panel stops moving on its own
            // before the tween starts.
            if (Mathf.Abs(_dragPanel.currentMomentum.y) < 0.02f) {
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
        GameObject closestItem = null;
        float shortestDist = float.MaxValue;
        foreach (UIDragPanelContents item in _items) {
            GameObject go = item.gameObject;
            // The distance stays signed for the move but is compared by magnitude: with the stop
            // at y 0 and items at 0.3 and -0.1, the second wins and all items move up by 0.1.
            float yDist = _stopAreaPosition.y - go.transform.position.y;
            if (closestItem == null || Mathf.Abs(yDist) < Mathf.Abs(shortestDist)) {
                closestItem = go;
                shortestDist = yDist;
            }
        }
        _selectedItem = closestItem;
        Hashtable iParams = new Hashtable();
        iParams.Add("y", shortestDist);
        iParams.Add("time", 1f);
        iParams.Add("delay", 0);
        foreach (UIDragPanelContents o in _items) {
            // The completion keys are added to the shared table just before the last item's MoveBy
            // call, so only that call carries them.
            if (o == _items[_items.Length - 1]) {
                iParams.Add("oncomplete", "OnSlideComplete");
                iParams.Add("oncompletetarget", gameObject);
            }

            iTween.MoveBy(o.gameObject, iParams);
        }
    }

    void OnSlideComplete() {
        SnapDragPanelChangeEvent(this, selectedItem);
    }
}
