using Lanvivia.NotificationManagement;

namespace Lanvivia.Networking.PeerToPeer
{
    /// <summary>
    /// A message sent between peers, which writes itself for sending.
    /// </summary>
    public interface IPeerToPeerMessage : IPeerToPeerSerialisation, INotification
    {
    }

    /// <summary>
    /// A message that tells peers to change a state machine's state, by the state's type id.
    /// </summary>
    public interface IStateChangedMessage : IPeerToPeerMessage
    {
        uint stateId { get; }

        byte[] extraData { get; set; }

        bool hasExtraData { get; }
    }

    /// <summary>
    /// Identifies a networked object on every peer.
    /// </summary>
    public interface IPeerToPeerInstanceId : IPeerToPeerSerialisation
    {
    }

    /// <summary>
    /// How a message travels between peers.
    /// </summary>
    public enum PeerToPeerSocket
    {
        Reliable,
        ReliableOrdered,
        Unreliable
    }

    /// <summary>
    /// Something that sends messages to the other peers.
    /// </summary>
    public interface IPeerToPeerSender
    {
        void SendToServerOnly(IPeerToPeerMessage message, PeerToPeerSocket socket);

        void SendToAllClients(IPeerToPeerMessage message, PeerToPeerSocket socket);

        void SendToSingleClient(IPeerToPeerMessage message, IPeerToPeerConnectionId clientConnectionId, PeerToPeerSocket socket);
    }
}
