// Stand-in for NGUI 2.x UIEventListener and UICamera's static event state (no raycasting: callers deliver the messages).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    [System.NonSerialized] public VoidDelegate onSubmit;
    [System.NonSerialized] public VoidDelegate onClick;
    [System.NonSerialized] public BoolDelegate onHover;
    [System.NonSerialized] public BoolDelegate onPress;
    [System.NonSerialized] public BoolDelegate onSelect;
    [System.NonSerialized] public FloatDelegate onScroll;
    [System.NonSerialized] public VectorDelegate onDrag;

    void OnSubmit()
    {
        if (onSubmit != null) onSubmit(gameObject);
    }

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }

    void OnHover(bool isOver)
    {
        if (onHover != null) onHover(gameObject, isOver);
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null) onPress(gameObject, isPressed);
    }

    void OnSelect(bool selected)
    {
        if (onSelect != null) onSelect(gameObject, selected);
    }

    void OnScroll(float delta)
    {
        if (onScroll != null) onScroll(gameObject, delta);
    }

    void OnDrag(Vector2 delta)
    {
        if (onDrag != null) onDrag(gameObject, delta);
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public class UICamera : MonoBehaviour
{
    public static UICamera current;
    public static GameObject hoveredObject;
    static GameObject mSelected;

    // True while the selected object is a text input.
    public static bool inputHasFocus
    {
        get { return mSelected != null && mSelected.GetComponent<UIInput>() != null; }
    }

    // Changing the selection sends OnSelect(false) to the old object and OnSelect(true) to the new one.
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            if (mSelected != null) Notify(mSelected, "OnSelect", false);
            mSelected = value;
            if (mSelected != null) Notify(mSelected, "OnSelect", true);
        }
    }

    public static bool IsHighlighted(GameObject go)
    {
        return go != null && hoveredObject == go;
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}
