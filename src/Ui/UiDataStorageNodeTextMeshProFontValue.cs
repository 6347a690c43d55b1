using TMPro;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a TextMeshProFontValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeTextMeshProFontValue : UiDataStorageNodeValue<TMP_FontAsset>
    {
    }
}
