// Stand-in for NGUI 2.x NGUITools and NGUIMath: hierarchy helpers, colour packing, springs and widget bounds.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    static readonly List<Behaviour> mTracked = new List<Behaviour>();
    static bool mHooked;

    // Tweens, springs and one-shot sprite animations keep the engine's idle check waiting while they run.
    internal static void Track(Behaviour b)
    {
        if (!mHooked)
        {
            mHooked = true;
            EngineLoop.BusyChecks.Add(AnyRunning);
        }
        mTracked.Add(b);
    }

    static bool AnyRunning()
    {
        mTracked.RemoveAll(b => b == null);
        foreach (Behaviour b in mTracked)
        {
            if (!b.enabled || !b.gameObject.activeInHierarchy) continue;
            UITweener tw = b as UITweener;
            UISpriteAnimation anim = b as UISpriteAnimation;
            if (tw != null ? tw.style == UITweener.Style.Once : anim == null || (anim.isPlaying && !anim.loop)) return true;
        }
        return false;
    }

    // Activating also wakes the children when none of them is active (NGUI's Unity 3.5/4 compromise).
    public static void SetActive(GameObject go, bool state)
    {
        if (state)
        {
            Activate(go.transform);
        }
        else
        {
            go.SetActive(false);
        }
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; ++i)
        {
            if (t.GetChild(i).gameObject.activeSelf) return;
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            Activate(t.GetChild(i));
        }
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        return Attach(parent, Object.Instantiate(prefab) as GameObject);
    }

    static GameObject Attach(GameObject parent, GameObject go)
    {
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>
    /// Destroys at once even outside the editor; NGUI's version calls Object.Destroy outside the
    /// editor, which removes the object only at the end of the frame.
    /// </summary>
    public static void DestroyImmediate(Object obj)
    {
        if (obj != null) Object.DestroyImmediate(obj);
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        T comp = go.GetComponent<T>();
        for (Transform t = go.transform.parent; t != null && comp == null; t = t.parent)
        {
            comp = t.gameObject.GetComponent<T>();
        }
        return comp;
    }

    // Every T on root and below it, active or not.
    public static void FindAll<T>(Transform root, List<T> list) where T : Component
    {
        T comp = root.GetComponent<T>();
        if (comp != null) list.Add(comp);
        for (int i = 0; i < root.childCount; ++i)
        {
            FindAll(root.GetChild(i), list);
        }
    }

    // Direct children in order (or by name), skipping inactive ones when asked.
    public static List<Transform> Children(Transform t, bool sorted, bool skipInactive)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!skipInactive || child.gameObject.activeSelf) list.Add(child);
        }
        if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        return list;
    }
}

public static class NGUIMath
{
    // 0xRRGGBBAA
    public static Color IntToColor(int val)
    {
        float inv = 1f / 255f;
        return new Color(inv * ((val >> 24) & 0xFF), inv * ((val >> 16) & 0xFF), inv * ((val >> 8) & 0xFF), inv * (val & 0xFF));
    }

    public static int ColorToInt(Color c)
    {
        int val = 0;
        val |= Mathf.RoundToInt(c.r * 255f) << 24;
        val |= Mathf.RoundToInt(c.g * 255f) << 16;
        val |= Mathf.RoundToInt(c.b * 255f) << 8;
        val |= Mathf.RoundToInt(c.a * 255f);
        return val;
    }

    public static Color HexToColor(uint val)
    {
        return IntToColor((int)val);
    }

    public static int HexToDecimal(char ch)
    {
        if (ch >= '0' && ch <= '9') return ch - '0';
        if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
        if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
        return 0xF;
    }

    // Frame-rate independent approach: strength 0.1% per millisecond.
    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        float keep = Mathf.Pow(1f - Mathf.Clamp01(strength * 0.001f), ms);
        return to + (from - to) * keep;
    }

    // A point given in t's local space, expressed in space's local space (t at or below space).
    public static Vector3 PointIn(Transform space, Transform t, Vector3 p)
    {
        for (; t != null && t != space; t = t.parent)
        {
            Vector3 s = t.localScale;
            p = t.localPosition + t.localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
        }
        return p;
    }

    // Bounds of the active widgets at and below content, in relativeTo's local space; false when there are none.
    public static bool CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
    {
        min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        bool found = false;
        AddBounds(relativeTo, content, ref min, ref max, ref found);
        return found;
    }

    static void AddBounds(Transform space, Transform t, ref Vector3 min, ref Vector3 max, ref bool found)
    {
        if (!t.gameObject.activeSelf) return;
        UIWidget w = t.GetComponent<UIWidget>();
        if (w != null && w.enabled)
        {
            Vector2 size = w.relativeSize;
            int p = (int)w.pivot;
            float left = -(p % 3) * 0.5f * size.x;
            float top = (p / 3) * 0.5f * size.y;
            Vector3 a = PointIn(space, t, new Vector3(left, top, 0f));
            Vector3 b = PointIn(space, t, new Vector3(left + size.x, top - size.y, 0f));
            min = Vector3.Min(min, Vector3.Min(a, b));
            max = Vector3.Max(max, Vector3.Max(a, b));
            found = true;
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            AddBounds(space, t.GetChild(i), ref min, ref max, ref found);
        }
    }

    // Offset that brings the content rectangle inside the area (or the area inside a larger content).
    public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
    {
        Vector2 offset = Vector2.zero;
        float extraX = (maxRect.x - minRect.x) - (maxArea.x - minArea.x);
        float extraY = (maxRect.y - minRect.y) - (maxArea.y - minArea.y);
        if (extraX > 0f)
        {
            minArea.x -= extraX;
            maxArea.x += extraX;
        }
        if (extraY > 0f)
        {
            minArea.y -= extraY;
            maxArea.y += extraY;
        }
        if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
        if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
        if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
        if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
        return offset;
    }
}
