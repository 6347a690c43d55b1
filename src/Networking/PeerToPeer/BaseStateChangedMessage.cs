/*
 * Two message bases carry a state id plus an optional block of extra bytes, one without an owner
 * instance id and one with it. Each writes the state id and then the byte block with its count,
 * and reads them back in that order; the variant with an id lets its base write the id first.
 */
namespace Lanvivia.Networking.PeerToPeer {
    /// <summary>
    /// Use this for messages that do not have a IPeerToPeerInstanceId.
    /// </summary>
    public abstract class BaseStateChangedMessage : BasePeerToPeerMessage, IStateChangedMessage {
        [SerialiseInclude]
        readonly uint internalStateId;

        protected BaseStateChangedMessage(uint stateId) {
            this.internalStateId = stateId;
        }

        protected BaseStateChangedMessage(IPeerToPeerDeserialiser deserialiser) {
            deserialiser.Deserialise(out internalStateId);
            extraData = deserialiser.DeserialiseBytesWithCount();
        }

        public uint stateId {
            get { return internalStateId; }
        }

        /// <summary>
        /// The value constructors leave this null, so it holds data only once a caller or the
        /// deserialising constructor sets it, and Serialise passes it to SerialiseBytesWithCount
        /// whatever it holds.
        /// </summary>
        [SerialiseIgnore]
        public byte[] extraData { get; set; }

        [SerialiseIgnore]
        public bool hasExtraData {
            get {
                // False for both null and a zero-length array, so callers can treat the two alike.
                return extraData != null && extraData.Length > 0;
            }
        }

        public override void Serialise(IPeerToPeerSerialiser serialiser) {
            serialiser.Serialise(internalStateId);
            serialiser.SerialiseBytesWithCount(extraData);
        }
    }

    /// <summary>
    /// Use this for messages that have a IPeerToPeerInstanceId as opposed to the above BaseStateChangedMessage.
    /// </summary>
    public abstract class BaseStateChangedMessageWithPeerToPeerId : BasePeerToPeerMessageWithPeerToPeerId, IStateChangedMessage {
        [SerialiseInclude]
        readonly uint internalStateId;

        protected BaseStateChangedMessageWithPeerToPeerId(uint stateId, IPeerToPeerInstanceId ownerId) : base(ownerId) {
            this.internalStateId = stateId;
        }

        protected BaseStateChangedMessageWithPeerToPeerId(IPeerToPeerDeserialiser deserialiser) : base(deserialiser) {
            deserialiser.Deserialise(out internalStateId);
            extraData = deserialiser.DeserialiseBytesWithCount();
        }

        public uint stateId {
            get { return internalStateId; }
        }

        [SerialiseIgnore]
        public byte[] extraData { get; set; }

        [SerialiseIgnore]
        public bool hasExtraData {
            get {
                return extraData != null && extraData.Length > 0;
            }
        }

        public override void Serialise(IPeerToPeerSerialiser serialiser) {
            base.Serialise(serialiser);

            serialiser.Serialise(internalStateId);
            serialiser.SerialiseBytesWithCount(extraData);
        }

        #region IStateChangedMessage
        /// <summary>
        /// Returns false whenever hasAuthority is true, so a peer holding authority ignores these
        /// messages; otherwise it falls back to the id match, e.g. (id, false) is true only when
        /// the message targets id.
        /// </summary>
        public bool IsIntendedFor(IPeerToPeerInstanceId netId, bool hasAuthority) {
            return !hasAuthority && IsIntendedFor(netId);
        }
        #endregion
    }
}
