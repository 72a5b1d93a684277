// Stand-in for NGUI 2.x layout (UIPanel, UIAnchor, UIGrid, UITable): clip rectangles and child placement, no rendering.
using System.Collections.Generic;
using UnityEngine;

public static class UIDrawCall
{
    /// <summary>
    /// This stub has only two modes, unlike NGUI, which also has HardClip and AlphaClip.
    /// </summary>
    public enum Clipping { None, SoftClip }
}

public class UIPanel : MonoBehaviour
{
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = Vector4.zero;
    [SerializeField] Vector2 mClipSoftness = new Vector2(40f, 40f);

    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }

    // Centre (x, y) in the panel's local space and size (z, w).
    public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }

    public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Side side = Side.Center;
    public Vector2 relativeOffset = Vector2.zero;
    Camera mCamera;
    UIPanel mPanel;

    /// <summary>
    /// This camera is stored but never read in this stub, unlike NGUI, which places the anchor
    /// through it; here the position is in screen pixels.
    /// </summary>
    public Camera uiCamera { get { return mCamera; } set { mCamera = value; } }

    public UIPanel panelContainer { get { return mPanel; } set { mPanel = value; } }

    // Places the object at its side of the screen (or of a clipped container) plus relativeOffset, in pixels.
    void Update()
    {
        Vector2 size = new Vector2(Screen.width, Screen.height);
        Vector2 centre = Vector2.zero;
        if (mPanel != null && mPanel.clipping != UIDrawCall.Clipping.None)
        {
            Vector4 cr = mPanel.clipRange;
            size = new Vector2(cr.z, cr.w);
            centre = new Vector2(cr.x, cr.y);
        }
        float sx = 0f;
        float sy = 0f;
        if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) sx = -0.5f;
        if (side == Side.BottomRight || side == Side.Right || side == Side.TopRight) sx = 0.5f;
        if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) sy = 0.5f;
        if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) sy = -0.5f;
        Vector3 pos = transform.localPosition;
        pos.x = centre.x + (sx + relativeOffset.x) * size.x;
        pos.y = centre.y + (sy + relativeOffset.y) * size.y;
        transform.localPosition = pos;
    }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;
    public bool sorted;
    public bool hideInactive = true;
    bool mStarted;

    void Start()
    {
        mStarted = true;
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    // Before Start the layout waits for Start, as in NGUI.
    public void Reposition()
    {
        if (!mStarted)
        {
            repositionNow = true;
            return;
        }
        int x = 0;
        int y = 0;
        foreach (Transform t in NGUITools.Children(transform, sorted, hideInactive))
        {
            float depth = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

public class UITable : MonoBehaviour
{
    public int columns;
    public Vector2 padding = Vector2.zero;
    public bool sorted;
    public bool hideInactive = true;
    public bool repositionNow;
    bool mStarted;

    void Start()
    {
        mStarted = true;
        Reposition();
    }

    void LateUpdate()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    // Cells in rows of `columns` (0: one row); column width and row height fit the widest and tallest content.
    public void Reposition()
    {
        if (!mStarted)
        {
            repositionNow = true;
            return;
        }
        List<Transform> list = NGUITools.Children(transform, sorted, hideInactive);
        int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
        int rows = (list.Count + cols - 1) / cols;
        Vector3[] mins = new Vector3[list.Count];
        Vector3[] maxs = new Vector3[list.Count];
        float[] widths = new float[cols];
        float[] heights = new float[rows];
        for (int i = 0; i < list.Count; ++i)
        {
            Vector3 min;
            Vector3 max;
            if (!NGUIMath.CalculateRelativeWidgetBounds(transform, list[i], out min, out max))
            {
                min = max = list[i].localPosition;
            }
            mins[i] = min - list[i].localPosition;
            maxs[i] = max - list[i].localPosition;
            widths[i % cols] = Mathf.Max(widths[i % cols], maxs[i].x - mins[i].x);
            heights[i / cols] = Mathf.Max(heights[i / cols], maxs[i].y - mins[i].y);
        }
        float y = 0f;
        for (int r = 0; r < rows; ++r)
        {
            float x = 0f;
            for (int c = 0; c < cols && r * cols + c < list.Count; ++c)
            {
                int i = r * cols + c;
                Vector3 pos = list[i].localPosition;
                pos.x = x + padding.x - mins[i].x;
                pos.y = -(y + padding.y) - maxs[i].y;
                list[i].localPosition = pos;
                x += widths[c] + padding.x * 2f;
            }
            y += heights[r] + padding.y * 2f;
        }
    }
}
