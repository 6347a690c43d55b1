/*
 * A message naming a spawned GameObject to destroy; the reference is its only payload and goes
 * through the serialiser's generic path, so the serialiser decides how it is encoded.
 */
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer {
    public class DestroySpawnedGameObjectMessage : BasePeerToPeerMessage {
        [SerialiseInclude]
        public readonly GameObject gameObject;

        public DestroySpawnedGameObjectMessage(GameObject gameObject) {
            this.gameObject = gameObject;
        }

        protected DestroySpawnedGameObjectMessage(IPeerToPeerDeserialiser deserialiser) {
            deserialiser.Deserialise(out gameObject);
        }

        public override void Serialise(IPeerToPeerSerialiser serialiser) {
            serialiser.Serialise(this.gameObject);
        }
    }
}
