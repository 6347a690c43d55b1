// A stand-in for the engine's messages about networked objects, not the engine: what the server
// sends a client to spawn an object with its behaviours' initial state, update that state, move
// its authority and destroy it.
namespace UnityEngine.Networking
{
    public class ObjectSpawnMessage : MessageBase
    {
        public NetworkInstanceId netId;
        public NetworkHash128 assetId;
        public Vector3 position;
        public Quaternion rotation;
        public bool hasAuthority;
        public byte[] payload;

        /// <summary>
        /// Writes netId, assetId, position, rotation, the authority flag and then the payload. The
        /// engine's own spawn message has no authority flag and writes its payload before the
        /// rotation.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(netId);
            writer.Write(assetId);
            writer.Write(position);
            writer.Write(rotation);
            writer.Write(hasAuthority);
            writer.WriteBytesAndSize(payload, payload.Length);
        }

        public override void Deserialize(NetworkReader reader)
        {
            netId = reader.ReadNetworkId();
            assetId = reader.ReadNetworkHash128();
            position = reader.ReadVector3();
            rotation = reader.ReadQuaternion();
            hasAuthority = reader.ReadBoolean();
            payload = reader.ReadBytesAndSize();
        }
    }

    public class UpdateVarsMessage : MessageBase
    {
        public NetworkInstanceId netId;
        public byte[] payload;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(netId);
            writer.WriteBytesAndSize(payload, payload.Length);
        }

        public override void Deserialize(NetworkReader reader)
        {
            netId = reader.ReadNetworkId();
            payload = reader.ReadBytesAndSize();
        }
    }

    public class ClientAuthorityMessage : MessageBase
    {
        public NetworkInstanceId netId;
        public bool authority;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(netId);
            writer.Write(authority);
        }

        public override void Deserialize(NetworkReader reader)
        {
            netId = reader.ReadNetworkId();
            authority = reader.ReadBoolean();
        }
    }

    public class ObjectDestroyMessage : MessageBase
    {
        public NetworkInstanceId netId;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(netId);
        }

        public override void Deserialize(NetworkReader reader)
        {
            netId = reader.ReadNetworkId();
        }
    }
}
