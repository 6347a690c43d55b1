using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a ColourValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeColourValue : UiDataStorageNodeValue<Color>
    {
    }
}
