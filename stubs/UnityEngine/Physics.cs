// A stand-in for the engine's physics, not the engine: box and sphere colliders and layer masks,
// with ray casts against the colliders' bounds in world space. Nothing moves or collides.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>
        /// The world-space box around the collider.
        /// </summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        /// <summary>
        /// The world-space box around the local box at center with size.
        /// </summary>
        internal Bounds WorldBounds(Vector3 center, Vector3 size)
        {
            Vector3 extents = size * 0.5f;
            Vector3 low = transform.TransformPoint(center - extents);
            Vector3 high = low;
            for (int corner = 1; corner < 8; ++corner)
            {
                var offset = new Vector3((corner & 1) == 0 ? -extents.x : extents.x, (corner & 2) == 0 ? -extents.y : extents.y, (corner & 4) == 0 ? -extents.z : extents.z);
                Vector3 point = transform.TransformPoint(center + offset);
                low = new Vector3(Mathf.Min(low.x, point.x), Mathf.Min(low.y, point.y), Mathf.Min(low.z, point.z));
                high = new Vector3(Mathf.Max(high.x, point.x), Mathf.Max(high.y, point.y), Mathf.Max(high.z, point.z));
            }
            return new Bounds((low + high) * 0.5f, high - low);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get { return WorldBounds(center, size); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get { return WorldBounds(center, Vector3.one * (radius * 2f)); }
        }
    }

    public partial struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }

        public float distance { get; set; }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest enabled collider within the distance whose game object's layer is in the
        /// mask. A ray that starts inside a collider does not hit it.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            foreach (Collider collider in Host.LiveComponents<Collider>())
            {
                float distance;
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0
                    && collider.bounds.IntersectRay(ray, out distance) && distance >= 0f && distance <= maxDistance
                    && (hitInfo.collider == null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = collider, distance = distance };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
