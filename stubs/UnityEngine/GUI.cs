// A stand-in for the engine's immediate-mode GUI, not the engine: nothing is drawn, but the text
// and place of each control of the last OnGUI pass are kept. Sizes come plainly from the text's
// length and the style's font size, and a button or toggle is pressed when Host has queued a click
// inside its rectangle for the OnGUI pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly List<(string text, Rect position)> drawn = new List<(string, Rect)>();

        public static GUISkin skin { get; set; } = new GUISkin();

        public static bool enabled { get; set; } = true;

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
            drawn.Add((content.text, position));
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            drawn.Add((content.text, position));
        }

        public static void Label(Rect position, string text)
        {
            Label(position, new GUIContent(text), skin.label);
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            drawn.Add((content.text, position));
            return enabled && Host.TakeClick(position);
        }

        public static bool Button(Rect position, string text)
        {
            return Button(position, new GUIContent(text), skin.button);
        }

        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
        {
            drawn.Add((content.text, position));
            return enabled && Host.TakeClick(position) ? !value : value;
        }
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle toggle = new GUIStyle();
    }

    public class GUIStyle
    {
        public int fontSize = 10;

        /// <summary>
        /// Each character is half the font size wide, and a line is the font size high.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int length = content.text == null ? 0 : content.text.Length;
            return new Vector2(length * fontSize * 0.5f, fontSize);
        }
    }

    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent();

        public string text;

        public GUIContent()
        {
        }

        public GUIContent(string text)
        {
            this.text = text;
        }
    }
}
