// A stand-in for the engine's NetworkInstanceId, not the engine: the number that names a networked
// object, compared by value.
using System;

namespace UnityEngine.Networking
{
    [Serializable]
    public struct NetworkInstanceId
    {
        private readonly uint value;

        public NetworkInstanceId(uint value)
        {
            this.value = value;
        }

        public uint Value
        {
            get { return value; }
        }

        /// <summary>
        /// Ids start at 1; 0 names no object.
        /// </summary>
        public bool IsEmpty()
        {
            return value == 0;
        }
    }
}
