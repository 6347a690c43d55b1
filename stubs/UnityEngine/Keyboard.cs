// A stand-in for the engine's on-screen keyboard, not the engine: one keyboard is open at a time,
// and the host types into it and finishes or cancels it, as a player would.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default
    }

    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard current;

        private TouchScreenKeyboard(string text)
        {
            this.text = text;
        }

        public string text { get; set; }

        public bool done { get; internal set; }

        public bool wasCanceled { get; internal set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false)
        {
            current = new TouchScreenKeyboard(text);
            return current;
        }
    }
}
