using Lanvivia.NotificationManagement;

namespace Lanvivia.Networking.PeerToPeer.Client
{
    /// <summary>
    /// Raised when the client's scene changes; it carries no data.
    /// </summary>
    public class ClientSceneChangedNotification : BaseNotification
    {
        public ClientSceneChangedNotification()
        { }
    }
}
