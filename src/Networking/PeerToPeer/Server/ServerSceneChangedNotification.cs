/*
 * Notification with no data, marking that the server's scene has changed.
 */
using Lanvivia.NotificationManagement;
using Lanvivia.Pattern;

namespace Lanvivia.Networking.PeerToPeer.Server
{
    public class ServerSceneChangedNotification : BaseNotification
    {
        public ServerSceneChangedNotification()
        { }
    }
}
