// A stand-in for the engine's NetworkSceneId, not the engine: the number that names a networked
// object placed in a scene, compared by value.
using System;

namespace UnityEngine.Networking
{
    [Serializable]
    public struct NetworkSceneId
    {
        private readonly uint value;

        public NetworkSceneId(uint value)
        {
            this.value = value;
        }

        public uint Value
        {
            get { return value; }
        }
    }
}
