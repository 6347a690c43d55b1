// A stand-in for the engine's font, not the engine: art, a blank placeholder with a size.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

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

    public class Font : Object
    {
        [SerializeField] private int fontSizeValue;

        public int fontSize
        {
            get { return fontSizeValue; }
        }
    }
}
