// A stand-in for the engine's Bounds, not the engine: an axis-aligned box kept as a centre and
// extents (half the size), with the containment and intersection tests the project calls.
using System;

namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 centerValue;
        private Vector3 extentsValue;

        public Bounds(Vector3 center, Vector3 size)
        {
            centerValue = center;
            extentsValue = size * 0.5f;
        }

        public Vector3 size
        {
            get { return extentsValue * 2f; }
        }

        public Vector3 min
        {
            get { return centerValue - extentsValue; }
        }

        public Vector3 max
        {
            get { return centerValue + extentsValue; }
        }

        // Points on the faces count as inside.
        public bool Contains(Vector3 point)
        {
            Vector3 low = min;
            Vector3 high = max;
            return point.x >= low.x && point.x <= high.x
                && point.y >= low.y && point.y <= high.y
                && point.z >= low.z && point.z <= high.z;
        }

        // Boxes that only touch count as intersecting.
        public bool Intersects(Bounds other)
        {
            Vector3 low = min;
            Vector3 high = max;
            Vector3 otherLow = other.min;
            Vector3 otherHigh = other.max;
            return low.x <= otherHigh.x && high.x >= otherLow.x
                && low.y <= otherHigh.y && high.y >= otherLow.y
                && low.z <= otherHigh.z && high.z >= otherLow.z;
        }

        // Slab test. On a hit, distance is how far along the ray it enters the box; that is
        // negative when the ray starts inside. A box wholly behind the ray is a miss.
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 origin = ray.origin;
            Vector3 direction = ray.direction;
            Vector3 low = min;
            Vector3 high = max;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;

            if (!ClipToSlab(origin.x, direction.x, low.x, high.x, ref enter, ref exit))
            {
                return false;
            }
            if (!ClipToSlab(origin.y, direction.y, low.y, high.y, ref enter, ref exit))
            {
                return false;
            }
            if (!ClipToSlab(origin.z, direction.z, low.z, high.z, ref enter, ref exit))
            {
                return false;
            }
            if (exit < 0f)
            {
                return false;
            }
            distance = enter;
            return true;
        }

        private static bool ClipToSlab(float origin, float direction, float low, float high, ref float enter, ref float exit)
        {
            if (direction == 0f)
            {
                // Parallel to the slab: a hit only if the origin lies between its planes.
                return origin >= low && origin <= high;
            }
            float near = (low - origin) / direction;
            float far = (high - origin) / direction;
            if (near > far)
            {
                float swap = near;
                near = far;
                far = swap;
            }
            enter = Math.Max(enter, near);
            exit = Math.Min(exit, far);
            return enter <= exit;
        }
    }
}
