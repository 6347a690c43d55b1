using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a TextureValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeTextureValue : UiDataStorageNodeValue<Texture>
    {
    }
}
