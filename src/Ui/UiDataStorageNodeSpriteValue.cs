using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a SpriteValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeSpriteValue : UiDataStorageNodeValue<Sprite>
    {
    }
}
