/*
 * Base for spawn messages that carry the connection id of the peer given authority; the
 * deserialising constructor reads that id at the same position Serialise writes it.
 */
namespace Lanvivia.Networking.PeerToPeer {
    public abstract class BaseSpawnMessage : BasePeerToPeerMessage {
        [SerialiseInclude]
        public readonly IPeerToPeerConnectionId authorityId;

        protected BaseSpawnMessage(IPeerToPeerConnectionId authorityId) {
            this.authorityId = authorityId;
        }

        protected BaseSpawnMessage(IPeerToPeerDeserialiser deserialiser) {
            deserialiser.Deserialise(out authorityId);
        }

        public override void Serialise(IPeerToPeerSerialiser serialiser) {
            serialiser.Serialise(authorityId);
        }
    }
}
