using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a FontValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeFontValue : UiDataStorageNodeValue<Font>
    {
    }
}
