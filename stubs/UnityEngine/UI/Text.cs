// A stand-in for the engine's UI text, not the engine: its values are kept as set; text is measured
// by a plain metric (each character half the font size wide, each line the font size high), and
// nothing is drawn.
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

        internal const float CharacterWidth = 0.5f;

        public int characterCountVisible { get; private set; }

        /// <summary>
        /// Lays the characters out in rows that fill the extents' width, as many rows as its height
        /// holds, and counts those that fit.
        /// </summary>
        public bool Populate(string str, TextGenerationSettings settings)
        {
            int size = Mathf.Max(settings.fontSize, 1);
            int perLine = (int)(settings.generationExtents.x / (size * CharacterWidth));
            int lines = (int)(settings.generationExtents.y / size);
            characterCountVisible = (int)System.Math.Min((long)str.Length, (long)perLine * lines);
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
    public class Text : Graphic, ILayoutElement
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
            set { textValue = value ?? string.Empty; SetVerticesDirty(); }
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
            get { return text.Length * fontSize * TextGenerator.CharacterWidth; }
        }

        public virtual float preferredHeight
        {
            get { return fontSize; }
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
