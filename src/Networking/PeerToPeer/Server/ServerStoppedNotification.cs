/*
 * Notification with no data, marking that the server has stopped.
 */
using Lanvivia.NotificationManagement;
using Lanvivia.Pattern;

namespace Lanvivia.Networking.PeerToPeer.Server
{
    public class ServerStoppedNotification : BaseNotification
    {
        public ServerStoppedNotification()
        { }
    }
}
