/*
 * Notification carrying the connection id of a client that the server reports as ready.
 */
using Lanvivia.NotificationManagement;
using Lanvivia.Pattern;

namespace Lanvivia.Networking.PeerToPeer.Server
{
    public class ServerHasNewClientReadyNotification : BaseNotification
    {
        public ServerHasNewClientReadyNotification(IPeerToPeerConnectionId connectionId)
        {
            this.connectionId = connectionId;
        }

        /// <summary>
        /// Set only in the constructor; the setter is private.
        /// </summary>
        public IPeerToPeerConnectionId connectionId
        {
            get;
            private set;
        }
    }
}
