// Stand-in for Unity's immediate-mode GUI: nothing is drawn and no button is ever pressed.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public bool wordWrap;
        public TextAnchor alignment;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal.textColor = other.normal.textColor;
            normal.background = other.normal.background;
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
            alignment = other.alignment;
        }
    }

    public class GUIContent
    {
        public string text = "";
        public Texture image;

        public GUIContent()
        {
        }

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class TextEditor
    {
        public GUIContent content = new GUIContent();
        int selectStart;
        int selectEnd;

        public void SelectAll()
        {
            selectStart = 0;
            selectEnd = content.text.Length;
        }

        public void Copy()
        {
            int from = System.Math.Min(selectStart, content.text.Length);
            int to = System.Math.Min(selectEnd, content.text.Length);
            if (to > from)
            {
                GUIUtility.systemCopyBuffer = content.text.Substring(from, to - from);
            }
        }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static string TextArea(Rect position, string text) { return text; }
        public static string TextArea(Rect position, string text, GUIStyle style) { return text; }
        public static string TextField(Rect position, string text) { return text; }
    }
}
