// A stand-in for the engine's network behaviour, not the engine: the id of its object, the dirty
// bits of its synchronised variables and the callbacks a subclass overrides. The server and
// client stand-ins write and read its state and call the callbacks (NetworkIdentity).
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkInstanceId netId
        {
            get
            {
                NetworkIdentity identity = GetComponent<NetworkIdentity>();
                return identity == null ? default(NetworkInstanceId) : identity.netId;
            }
        }

        public bool hasAuthority
        {
            get
            {
                NetworkIdentity identity = GetComponent<NetworkIdentity>();
                return identity != null && identity.hasAuthority;
            }
        }

        public uint syncVarDirtyBits { get; internal set; }

        public void SetDirtyBit(uint dirtyBit)
        {
            syncVarDirtyBits |= dirtyBit;
        }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (!Equals(value, fieldValue))
            {
                SetDirtyBit(dirtyBit);
                fieldValue = value;
            }
        }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            return false;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }

        public virtual void PreStartClient()
        {
        }

        public virtual void OnStartClient()
        {
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartLocalPlayer()
        {
        }

        public virtual void OnStartAuthority()
        {
        }

        public virtual void OnStopAuthority()
        {
        }

        public virtual void OnNetworkDestroy()
        {
        }
    }
}
