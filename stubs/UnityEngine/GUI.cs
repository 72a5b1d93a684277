// Stand-in for Unity's immediate-mode GUI: nothing is drawn and no button is ever pressed.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class TextEditor
    {
        // The clipboard that Copy writes to.
        internal static string clipboard = "";

        public GUIContent content = new GUIContent("");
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
                clipboard = content.text.Substring(from, to - from);
            }
        }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        /// <summary>
        /// Always returns false here, so no click ever registers; Unity's GUI.Button returns true
        /// on the frame the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static string TextArea(Rect position, string text) { return text; }
    }
}
