using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a PrefabValue reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodePrefabValue : UiDataStorageNodeValue<GameObject>
    {
    }
}
