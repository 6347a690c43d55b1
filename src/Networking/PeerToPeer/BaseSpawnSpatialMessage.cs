/*
 * Adds a position and rotation to a spawn message.
 */
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer {
    public abstract class BaseSpawnSpatialMessage : BaseSpawnMessage {
        [SerialiseInclude] public readonly Vector3 position;
        [SerialiseInclude] public readonly Quaternion rotation;

        protected BaseSpawnSpatialMessage(IPeerToPeerConnectionId authorityId, Vector3 position, Quaternion rotation) :
            base(authorityId) { 
            this.position = position;
            this.rotation = rotation;
        }

        protected BaseSpawnSpatialMessage(IPeerToPeerDeserialiser deserialiser) : base(deserialiser){
            deserialiser.Deserialise(out position);
            deserialiser.Deserialise(out rotation);
        }

        public override void Serialise(IPeerToPeerSerialiser serialiser) {
            // Base data goes first to match the deserialising constructor, which runs the base
            // reader before reading position and then rotation.
            base.Serialise(serialiser);

            serialiser.Serialise(position);
            serialiser.Serialise(rotation);
        }
    }
}
