using UnityEngine;

namespace Lanvivia.VirtualPrefabManagement
{
    /// <summary>
    /// Marks an object placed under a virtual prefab; outside play mode its colliders are not
    /// touchable.
    /// </summary>
    public class VirtualPrefabChild : MonoBehaviour
    {
    }
}
