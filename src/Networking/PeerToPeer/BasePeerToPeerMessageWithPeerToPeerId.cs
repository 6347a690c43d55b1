/*
 * Message base that carries the target object's network id, written and read as the message's own
 * data so receivers can check it with IsIntendedFor.
 */
using UnityEngine;
using UnityEngine.Networking;
using Lanvivia.NotificationManagement;


namespace Lanvivia.Networking.PeerToPeer
{
    public abstract class BasePeerToPeerMessageWithPeerToPeerId : BasePeerToPeerMessage
    {
        #region Fields.
        [SerialiseIncludeAttribute]
        public readonly IPeerToPeerInstanceId networkId;
        #endregion
        protected BasePeerToPeerMessageWithPeerToPeerId(IPeerToPeerInstanceId networkId)
        {
            this.networkId = networkId;
        }

        protected BasePeerToPeerMessageWithPeerToPeerId(IPeerToPeerDeserialiser deserialiser)
        {
            // Reads the id from the same position where Serialise writes it. Subclasses that add
            // data must write it after base.Serialise and read it after this constructor.
            deserialiser.Deserialise(out networkId);
        }

        #region IPeerToPeerSerialisation Implementation
        public override void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(networkId);
        }
        #endregion
        #region Public Instance Methods.
        public bool IsIntendedFor(IPeerToPeerInstanceId netId)
        {
            // Compares with the stored id's Equals, so a message matches only an object whose
            // netId equals it.
            return networkId.Equals(netId);
        }
        #endregion
    }
}
