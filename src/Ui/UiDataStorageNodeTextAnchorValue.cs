using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a TextAnchorValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeTextAnchorValue : UiDataStorageNodeEnumerationValue<TextAnchor>
    {
    }
}
