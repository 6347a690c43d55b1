/*
 * A notification that reports, for a given net id, whether this peer holds authority; the flag is
 * fixed at construction.
 */
using UnityEngine;
using Lanvivia.Networking.PeerToPeer.NetIDManager;
using Lanvivia.StateManagement;

namespace Lanvivia.Networking.PeerToPeer {
    public class ChangeOfAuthorityNotification : BaseNotificationWithPeerToPeerId {

        public ChangeOfAuthorityNotification(IPeerToPeerInstanceId netId, bool hasAuthority) : base(netId) {
            this.hasAuthority = hasAuthority;
        }

        public bool hasAuthority {
            get;
            private set;
        }
    }
}
