using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Reference node that a Vector3Value reads from when its own value is unset.
    /// </summary>
    public class UiDataStorageNodeVector3Value : UiDataStorageNodeValue<Vector3>
    {
    }
}
