using Lanvivia.NotificationManagement;

namespace Lanvivia.Networking.PeerToPeer.Client
{
    /// <summary>
    /// Raised when a client's connection to the server reports an error, with the engine's code.
    /// </summary>
    public class ClientErrorNotification : BaseNotification
    {
        public ClientErrorNotification(IPeerToPeerConnectionId connectionId, int errorCode)
        {
            this.connectionId = connectionId;
            this.errorCode = errorCode;
        }

        public IPeerToPeerConnectionId connectionId
        {
            get;
            private set;
        }

        public int errorCode
        {
            get;
            private set;
        }
    }
}
