using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a RectangleValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeRectangleValue : UiDataStorageNodeValue<Rect>
    {
    }
}
