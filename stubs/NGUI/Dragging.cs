// Stand-in for NGUI 2.x scrolling (UIDraggablePanel, UIDragPanelContents, UICenterOnChild, SpringPanel, UIScrollBar).
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
    /// <summary>
    /// This enum lacks None, which NGUI's DragEffect has.
    /// </summary>
    public enum DragEffect { Momentum, MomentumAndSpring }

    public delegate void OnDragFinished();

    public bool restrictWithinPanel = true;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public Vector3 scale = Vector3.one;
    [System.NonSerialized] public OnDragFinished onDragFinished;
    Vector3 mMomentum = Vector3.zero;
    UIPanel mPanel;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = GetComponent<UIPanel>();
            return mPanel;
        }
    }

    /// <summary>
    /// Momentum is stored but never moves the panel in this stub, unlike NGUI, which keeps moving
    /// the panel by it after release.
    /// </summary>
    public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }

    // The player's drag: press, move by delta (masked by scale), release. Release restricts the content
    // as NGUI does and then calls onDragFinished (a UICenterOnChild below recenters through it).
    public void Drag(Vector2 delta)
    {
        DisableSpring();
        MoveRelative(new Vector3(delta.x * scale.x, delta.y * scale.y, 0f));
        if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None && dragEffect == DragEffect.MomentumAndSpring)
        {
            RestrictWithinBounds(false);
        }
        if (onDragFinished != null) onDragFinished();
    }

    // Moves the panel and shifts the clip the opposite way, so the window stays put and the content moves.
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        Vector4 cr = panel.clipRange;
        cr.x -= relative.x;
        cr.y -= relative.y;
        panel.clipRange = cr;
    }

    public void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    public bool RestrictWithinBounds(bool instant)
    {
        Vector3 min;
        Vector3 max;
        if (!NGUIMath.CalculateRelativeWidgetBounds(transform, transform, out min, out max)) return false;
        Vector4 cr = panel.clipRange;
        Vector2 half = new Vector2(cr.z * 0.5f, cr.w * 0.5f);
        if (panel.clipping == UIDrawCall.Clipping.SoftClip) half -= panel.clipSoftness;
        Vector2 c = NGUIMath.ConstrainRect(new Vector2(min.x, min.y), new Vector2(max.x, max.y),
            new Vector2(cr.x - half.x, cr.y - half.y), new Vector2(cr.x + half.x, cr.y + half.y));
        Vector3 constraint = new Vector3(scale.x == 0f ? 0f : c.x, scale.y == 0f ? 0f : c.y, 0f);
        if (constraint.magnitude <= 0.001f) return false;
        if (!instant && dragEffect == DragEffect.MomentumAndSpring)
        {
            SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
        }
        else
        {
            MoveRelative(constraint);
            mMomentum = Vector3.zero;
        }
        return true;
    }

    // Scrolls so that (x, y) in 0..1 is the relative position of the clip window over the content.
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        DisableSpring();
        Vector3 min;
        Vector3 max;
        if (!NGUIMath.CalculateRelativeWidgetBounds(transform, transform, out min, out max)) return;
        if (min.x == max.x && min.y == max.y) return;
        Vector4 cr = panel.clipRange;
        float hx = cr.z * 0.5f;
        float hy = cr.w * 0.5f;
        float left = min.x + hx;
        float right = max.x - hx;
        float bottom = min.y + hy;
        float top = max.y - hy;
        if (panel.clipping == UIDrawCall.Clipping.SoftClip)
        {
            left -= panel.clipSoftness.x;
            right += panel.clipSoftness.x;
            bottom -= panel.clipSoftness.y;
            top += panel.clipSoftness.y;
        }
        Vector3 move = Vector3.zero;
        if (scale.x != 0f) move.x = cr.x - Mathf.Lerp(left, right, x);
        if (scale.y != 0f) move.y = cr.y - Mathf.Lerp(top, bottom, y);
        MoveRelative(move);
    }
}

/// <summary>
/// This class is empty in this stub, unlike NGUI, where it forwards press, drag and scroll to the
/// draggable panel.
/// </summary>
public class UIDragPanelContents : MonoBehaviour
{
}

// Springs the draggable panel above it so that the nearest active child of this object sits in the clip centre.
public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;
    [System.NonSerialized] public SpringPanel.OnFinished onFinished;
    UIDraggablePanel mDrag;
    GameObject mCenteredObject;

    public GameObject centeredObject { get { return mCenteredObject; } }

    void OnEnable()
    {
        Recenter();
    }

    void OnDragFinished()
    {
        if (enabled) Recenter();
    }

    public void Recenter()
    {
        if (mDrag == null)
        {
            mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
            if (mDrag == null) return;
            mDrag.onDragFinished = OnDragFinished;
        }
        Transform dt = mDrag.transform;
        Vector4 clip = mDrag.panel.clipRange;
        mDrag.currentMomentum = Vector3.zero;
        Transform closest = null;
        Vector3 closestPos = Vector3.zero;
        float best = float.MaxValue;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf) continue;
            Vector3 p = NGUIMath.PointIn(dt, t, Vector3.zero);
            float d = (p.x - clip.x) * (p.x - clip.x) + (p.y - clip.y) * (p.y - clip.y);
            if (d < best)
            {
                best = d;
                closest = t;
                closestPos = p;
            }
        }
        if (closest == null)
        {
            mCenteredObject = null;
            return;
        }
        mCenteredObject = closest.gameObject;
        Vector3 offset = new Vector3(closestPos.x - clip.x, closestPos.y - clip.y, 0f);
        if (mDrag.scale.x == 0f) offset.x = 0f;
        if (mDrag.scale.y == 0f) offset.y = 0f;
        SpringPanel.Begin(mDrag.gameObject, dt.localPosition - offset, springStrength).onFinished = onFinished;
    }
}

// Moves a panel towards target over simulated time, shifting its clip to match; fires onFinished when settled.
[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    [System.NonSerialized] public OnFinished onFinished;
    float mThreshold;

    void Awake()
    {
        NGUITools.Track(this);
    }

    void Update()
    {
        UIPanel panel = GetComponent<UIPanel>();
        Vector3 before = transform.localPosition;
        if (mThreshold == 0f) mThreshold = Mathf.Max((target - before).magnitude * 0.005f, 0.01f);
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
        bool done = (after - target).magnitude <= mThreshold;
        if (done) after = target;
        transform.localPosition = after;
        Vector4 cr = panel.clipRange;
        cr.x -= after.x - before.x;
        cr.y -= after.y - before.y;
        panel.clipRange = cr;
        if (done)
        {
            enabled = false;
            if (onFinished != null) onFinished();
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.mThreshold = 0f;
        sp.enabled = true;
        return sp;
    }
}

/// <summary>
/// This class is empty in this stub, unlike NGUI, where the scroll bar has a value and a bar size.
/// </summary>
public class UIScrollBar : MonoBehaviour
{
}
