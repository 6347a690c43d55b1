// A stand-in for the engine's Plane, not the engine: a normal and a distance from the origin, which
// is what the network writer and reader need.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        // The normal is expected to be of unit length, as the engine asks, and is stored as given.
        public Plane(Vector3 inNormal, float d)
        {
            normal = inNormal;
            distance = d;
        }
    }
}
