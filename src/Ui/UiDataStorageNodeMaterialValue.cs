using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a MaterialValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeMaterialValue : UiDataStorageNodeValue<Material>
    {
    }
}
