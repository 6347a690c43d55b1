// A stand-in for the TextMeshPro label, not the library: its values are kept as set; its mesh is
// generated (empty) when the canvas rebuilds it.
namespace TMPro
{
    using UnityEngine;

    [System.Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        LowerCase = 8,
        UpperCase = 16
    }

    /// <summary>
    /// Art: a blank placeholder when no asset file gives it.
    /// </summary>
    public class TMP_FontAsset : Object
    {
    }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        [SerializeField] private string textValue = string.Empty;
        [SerializeField] private TMP_FontAsset fontValue;
        [SerializeField] private FontStyles fontStyleValue;
        [SerializeField] private float fontSizeValue = 36f;

        public string text
        {
            get { return textValue; }
            set { textValue = value; SetVerticesDirty(); }
        }

        public TMP_FontAsset font
        {
            get { return fontValue; }
            set { fontValue = value; }
        }

        public FontStyles fontStyle
        {
            get { return fontStyleValue; }
            set { fontStyleValue = value; }
        }

        public float fontSize
        {
            get { return fontSizeValue; }
            set { fontSizeValue = value; }
        }

        protected override void UpdateGeometry()
        {
            GenerateTextMesh();
        }

        protected virtual void GenerateTextMesh()
        {
        }
    }
}
