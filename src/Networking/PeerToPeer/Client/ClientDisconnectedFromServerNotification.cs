using Lanvivia.NotificationManagement;

namespace Lanvivia.Networking.PeerToPeer.Client
{
    /// <summary>
    /// Raised when a client's connection to the server ends, on the client and on the server.
    /// </summary>
    public class ClientDisconnectedFromServerNotification : BaseNotification
    {
        public ClientDisconnectedFromServerNotification(IPeerToPeerConnectionId connectionId)
        {
            this.connectionId = connectionId;
        }

        public IPeerToPeerConnectionId connectionId
        {
            get;
            private set;
        }
    }
}
