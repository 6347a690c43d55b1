// A stand-in for the engine's NetworkIdentity, not the engine: the component that gives a game
// object its network id and names its prefab by asset id. Only the stand-in sets the id. Its
// behaviours' state is written and read in their component order.
using System;
using System.Linq;

namespace UnityEngine.Networking
{
    public class NetworkIdentity : MonoBehaviour
    {
        [SerializeField]
        private NetworkHash128 m_AssetId;

        public NetworkInstanceId netId { get; internal set; }

        public NetworkHash128 assetId
        {
            get { return m_AssetId; }
        }

        public NetworkConnection clientAuthorityOwner { get; internal set; }

        /// <summary>
        /// On the server: no client owns the object, or the host's own client does; on a client:
        /// the server said so.
        /// </summary>
        public bool hasAuthority { get; internal set; }

        private NetworkBehaviour[] behaviours
        {
            get { return GetComponents<NetworkBehaviour>(); }
        }

        internal bool isDirty
        {
            get { return behaviours.Any(behaviour => behaviour.syncVarDirtyBits != 0); }
        }

        /// <summary>
        /// Every behaviour writes, in component order; the dirty bits are then cleared.
        /// </summary>
        internal byte[] Serialize(bool initialState)
        {
            var writer = new NetworkWriter();
            foreach (NetworkBehaviour behaviour in behaviours)
            {
                behaviour.OnSerialize(writer, initialState);
                behaviour.syncVarDirtyBits = 0;
            }
            return writer.ToArray();
        }

        internal void Deserialize(byte[] state, bool initialState)
        {
            var reader = new NetworkReader(state);
            foreach (NetworkBehaviour behaviour in behaviours)
            {
                behaviour.OnDeserialize(reader, initialState);
            }
        }

        internal void Call(Action<NetworkBehaviour> callback)
        {
            foreach (NetworkBehaviour behaviour in behaviours)
            {
                callback(behaviour);
            }
        }

        internal void SetAuthority(bool authority)
        {
            if (authority != hasAuthority)
            {
                hasAuthority = authority;
                Call(behaviour =>
                {
                    if (authority)
                    {
                        behaviour.OnStartAuthority();
                    }
                    else
                    {
                        behaviour.OnStopAuthority();
                    }
                });
            }
        }
    }
}
