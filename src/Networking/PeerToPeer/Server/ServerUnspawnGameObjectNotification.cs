/*
 * Notification asking for a network instance to be unspawned, identified by its peer-to-peer
 * instance id.
 */
using Lanvivia.NotificationManagement;
using Lanvivia.Pattern;

namespace Lanvivia.Networking.PeerToPeer.Server
{
    public class ServerUnspawnGameObjectNotification : BaseNotificationWithPeerToPeerId
    {
        public ServerUnspawnGameObjectNotification(IPeerToPeerInstanceId networkId) : base(networkId)
        { }
    }
}
