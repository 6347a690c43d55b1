// A stand-in for the engine's Ray, not the engine: an origin and a direction that is always kept
// at unit length.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 originValue;
        private Vector3 directionValue;

        public Ray(Vector3 origin, Vector3 direction)
        {
            originValue = origin;
            float length = direction.magnitude;
            directionValue = length > 0.00001f ? direction * (1f / length) : Vector3.zero;
        }

        public Vector3 origin
        {
            get { return originValue; }
        }

        public Vector3 direction
        {
            get { return directionValue; }
        }
    }
}
