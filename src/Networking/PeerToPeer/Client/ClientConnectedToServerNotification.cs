using Lanvivia.NotificationManagement;

namespace Lanvivia.Networking.PeerToPeer.Client
{
    /// <summary>
    /// Raised when a client connects: on the client for its own connection, and on the server for
    /// each client (isServer), with the client's connection when it is this peer's own.
    /// </summary>
    public class ClientConnectedToServerNotification : BaseNotification
    {
        public ClientConnectedToServerNotification(bool isServer, IPeerToPeerConnectionId connectionId, IPeerToPeerClientConnection connection)
        {
            this.isServer = isServer;
            this.connectionId = connectionId;
            this.connection = connection;
        }

        public bool isServer
        {
            get;
            private set;
        }

        public IPeerToPeerConnectionId connectionId
        {
            get;
            private set;
        }

        public IPeerToPeerClientConnection connection
        {
            get;
            private set;
        }
    }
}
