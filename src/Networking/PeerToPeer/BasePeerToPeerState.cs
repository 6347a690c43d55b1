/*
 * Lets notification states send peer-to-peer messages and ask about the connection by forwarding
 * every call to a PeerToPeerManager taken from the initialiser. The manager is fetched in Setup,
 * which the constructor calls. The state holds no connection data of its own, so each property
 * reports the manager's current value.
 */
using UnityEngine;
using Lanvivia.StateManagement;
using Lanvivia.Hierarchy;
using Lanvivia.Networking.PeerToPeer.NetIDManager;

namespace Lanvivia.Networking.PeerToPeer {
    public abstract class BasePeerToPeerState : BaseNotificationState, IPeerToPeerSender, IPeerToPeerMachine {
        private PeerToPeerManager peerToPeerManager;

        protected BasePeerToPeerState(IInitialiser initialiser) : base(initialiser) {
            Setup(initialiser);
        }

        protected override void Setup(IInitialiser initialiser) {
            base.Setup(initialiser);
            // Must run before any send or property read, since those use this field without a null
            // check.
            peerToPeerManager = initialiser.GetManager<PeerToPeerManager>();
        }

        #region IPeerToPeerSender
        public void SendToServerOnly(IPeerToPeerMessage message, PeerToPeerSocket socket) {
            peerToPeerManager.SendToServerOnly(message, socket);
        }
        public void SendToAllClients(IPeerToPeerMessage message, PeerToPeerSocket socket) {
            peerToPeerManager.SendToAllClients(message, socket);
        }
        public void SendToSingleClient(IPeerToPeerMessage message, IPeerToPeerConnectionId clientConnectionId, PeerToPeerSocket socket) {
            peerToPeerManager.SendToSingleClient(message, clientConnectionId, socket);
		}
		#endregion IPeerToPeerSender

		#region IPeerToPeerMachine
		public bool hasConnection => peerToPeerManager.hasConnection;
		public bool isClientMachine => peerToPeerManager.isClientMachine;
        public bool isServerMachine => peerToPeerManager.isServerMachine;

        public IPeerToPeerConnectionId clientConnectionId => peerToPeerManager.clientConnectionId;
        public IPeerToPeerConnectionId serverConnectionId => peerToPeerManager.serverConnectionId;
        #endregion IPeerToPeerMachine
    }
}
