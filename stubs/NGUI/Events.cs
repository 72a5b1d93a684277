// Stand-in for NGUI 2.x UIEventListener and UICamera's static event state (no raycasting: callers deliver the messages).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    [System.NonSerialized] public VoidDelegate onClick;
    [System.NonSerialized] public BoolDelegate onPress;

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null) onPress(gameObject, isPressed);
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
    public static GameObject hoveredObject;
    static GameObject mSelected;

    // True while the selected object is a text input.
    public static bool inputHasFocus
    {
        get { return mSelected != null && mSelected.GetComponent<UIInput>() != null; }
    }

    public static bool IsHighlighted(GameObject go)
    {
        return go != null && hoveredObject == go;
    }
}
