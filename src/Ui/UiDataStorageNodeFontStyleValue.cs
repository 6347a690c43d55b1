using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a FontStyleValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeFontStyleValue : UiDataStorageNodeEnumerationValue<FontStyle>
    {
    }
}
