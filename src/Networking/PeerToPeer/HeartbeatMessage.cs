/*
 * A message with no payload: both serialising and deserialising do nothing, so it adds no data.
 */
namespace Lanvivia.Networking.PeerToPeer {
    public class HeartbeatMessage : BasePeerToPeerMessage {
        public HeartbeatMessage() { }

        protected HeartbeatMessage(IPeerToPeerDeserialiser deserialiser) { }

        public override void Serialise(IPeerToPeerSerialiser serialiser) { }
    }
}
