/*
 * Base notification that stores the peer-to-peer instance id given at construction. IsIntendedFor
 * calls Equals on the stored id, so a null stored id throws NullReferenceException.
 */
using System;

using Lanvivia.NotificationManagement;

namespace Lanvivia.Networking.PeerToPeer
{
    public abstract class BaseNotificationWithPeerToPeerId : BaseNotification
    {
        public BaseNotificationWithPeerToPeerId(IPeerToPeerInstanceId netId)
        {
            networkId = netId;
        }

        public IPeerToPeerInstanceId networkId
        {
            get;
            private set;
        }

        public bool IsIntendedFor(IPeerToPeerInstanceId netId)
        {
            return networkId.Equals(netId);
        }
    }
}
