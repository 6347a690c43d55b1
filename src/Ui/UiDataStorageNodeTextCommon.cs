namespace Lanvivia.Ui
{
    /// <summary>
    /// A label's text and look. FormatText places the text in the node's format, where "{0}"
    /// stands for the text; without a format the text is shown as it is.
    /// </summary>
    public abstract class UiDataStorageNodeTextCommon<TDataValue> : UiDataStorageNode where TDataValue : UiDataStorageNode.IDataValue
    {
        public TDataValue text;
        public ColourValue colour = new ColourValue();
        public FontValue font = new FontValue();
        public FontStyleValue fontStyle = new FontStyleValue();
        public TextMeshProFontValue proFont = new TextMeshProFontValue();
        public TextMeshProFontStyleValue proFontStyle = new TextMeshProFontStyleValue();
        public FloatValue fontSize = new FloatValue();
        public FloatValue fontScale = new FloatValue();
        public string format;

        public string FormatText(string value)
        {
            return string.IsNullOrEmpty(format) ? value : string.Format(format, value);
        }
    }
}
