/*
 * Notification that the server has started, carrying its server connection to listeners.
 */
using Lanvivia.NotificationManagement;
using Lanvivia.Pattern;

namespace Lanvivia.Networking.PeerToPeer.Server
{
    public class ServerStartedNotification : BaseNotification
    {
        public ServerStartedNotification(IPeerToPeerServerConnection connection)
        {
            this.connection = connection;
        }

        public IPeerToPeerServerConnection connection
        {
            get;
            private set;
        }
    }
}
