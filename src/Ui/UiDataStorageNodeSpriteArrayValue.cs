using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a SpriteArrayValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeSpriteArrayValue : UiDataStorageNodeValue<Sprite[]>
    {
    }
}
