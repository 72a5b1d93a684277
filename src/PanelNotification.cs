/*
 * Notification panel with a title and message, created through Make, which can dismiss itself
 * after a delay set at creation.
 */
using UnityEngine;
using System.Collections;
using ConstructBotsUI;

public class PanelNotification : PanelAbstract {

    public UILabel _titleLabel;
    public UILabel _messageLabel;

    public float _showDelay = 1;

    public float ShowDelay {
        set { _showDelay = value; } 
    }

	// Use this for initialization
	IEnumerator Start () {
        // A delay of zero or less leaves dismissal to the caller; Make's default of -1 does this.
        if (_showDelay <= 0) yield break;
        
        yield return new WaitForSeconds(_showDelay);

        // With a listener attached, the owner is asked to move on instead; otherwise the panel
        // hides and then destroys itself.
        if (GetHasPanelStateChangeEvent()) {
            dispatchPanelStateEvent(PanelState.NextPanelRequested);
        } else {
            Hide();
        }
	}

    public void Hide() {
        // The self-destroy handler is attached only when hiding, and it removes itself on Hidden.
        PanelStateChangeEvent += HandlePanelStateChangeEvent;
        base.Hide();
    }

    private void HandlePanelStateChangeEvent(object source, PanelState state) {
        if (state == PanelState.Hidden) {
            PanelStateChangeEvent -= HandlePanelStateChangeEvent;
            Destroy(gameObject);
        }
    }

    public void Init(string msg, string title = "") {
        _messageLabel.text = msg;
        _titleLabel.text = title;
        base.Init();
    }

    public static PanelNotification Make(string msg, string title, Vector3 offsetPos, Transform parent, float showDelay = -1) {
        GameObject instance = Instantiate(PrefabList.instance.notificationPrefab) as GameObject;
        // preserve scale, posistion, rotation so it is the same as the prefab
        Vector3 localScale = instance.transform.localScale;
        Quaternion localRotation = instance.transform.localRotation;
        Vector3 localPosition = instance.transform.localPosition;

        // The offset is added to the prefab's local position, e.g. prefab (0,10,0) with offset
        // (5,0,0) ends at (5,10,0).
        localPosition.x += offsetPos.x;
        localPosition.y += offsetPos.y;
        localPosition.z += offsetPos.z;

        PanelNotification panel = instance.GetComponent<PanelNotification>();
        panel.ShowDelay = showDelay;

        // Reparenting keeps the world transform, so the saved local scale, rotation and offset
        // position are reapplied after Init.
        instance.transform.parent = parent;
        panel.Init(msg, title);

        instance.transform.localScale = localScale;
        instance.transform.localPosition = localPosition;
        instance.transform.localRotation = localRotation;

        return panel;
    }
}
