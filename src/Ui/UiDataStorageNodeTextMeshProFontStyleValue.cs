using TMPro;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a TextMeshProFontStyleValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeTextMeshProFontStyleValue : UiDataStorageNodeEnumerationValue<FontStyles>
    {
    }
}
