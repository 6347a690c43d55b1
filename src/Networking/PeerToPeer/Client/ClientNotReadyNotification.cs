using Lanvivia.NotificationManagement;

namespace Lanvivia.Networking.PeerToPeer.Client
{
    /// <summary>
    /// Raised when the server sets a client's connection not ready.
    /// </summary>
    public class ClientNotReadyNotification : BaseNotification
    {
        public ClientNotReadyNotification(IPeerToPeerConnectionId connectionId)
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
