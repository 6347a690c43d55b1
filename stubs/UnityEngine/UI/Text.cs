// A stand-in for the engine's UI text, not the engine: its values are kept as set; no glyphs are
// laid out, so every character fits.
namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public Font font;
        public int fontSize;
        public Vector2 generationExtents;
    }

    public class TextGenerator
    {
        public TextGenerator(int initialCapacity)
        {
        }

        public int characterCountVisible { get; private set; }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            characterCountVisible = str.Length;
            return true;
        }

        public bool PopulateWithErrors(string str, TextGenerationSettings settings, GameObject context)
        {
            return Populate(str, settings);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] private string textValue = string.Empty;
        [SerializeField] private Font fontValue;
        [SerializeField] private FontStyle fontStyleValue;
        [SerializeField] private int fontSizeValue = 14;
        [SerializeField] private int resizeTextMinSizeValue = 10;
        [SerializeField] private int resizeTextMaxSizeValue = 40;

        public virtual string text
        {
            get { return textValue; }
            set { textValue = value ?? string.Empty; }
        }

        public Font font
        {
            get { return fontValue; }
            set { fontValue = value; }
        }

        public FontStyle fontStyle
        {
            get { return fontStyleValue; }
            set { fontStyleValue = value; }
        }

        public int fontSize
        {
            get { return fontSizeValue; }
            set { fontSizeValue = value; }
        }

        public int resizeTextMinSize
        {
            get { return resizeTextMinSizeValue; }
        }

        public int resizeTextMaxSize
        {
            get { return resizeTextMaxSizeValue; }
        }

        public virtual float preferredWidth
        {
            get { return 0f; }
        }

        public virtual float preferredHeight
        {
            get { return 0f; }
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { font = font, fontSize = fontSize, generationExtents = extents };
        }
    }
}
