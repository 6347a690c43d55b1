/*
 * Base for non-component notification objects that need peer-to-peer access. Setup fetches the
 * PeerToPeerManager from the initialiser after the base setup, and each sender method and machine
 * property forwards to that manager.
 */
using UnityEngine;
using Lanvivia.Hierarchy;
using Lanvivia.UnityWrapper;


namespace Lanvivia.Networking.PeerToPeer
{
    public abstract class BasePeerToPeerObject : BaseNotificationObject, IPeerToPeerSender, IPeerToPeerMachine
    {
        private PeerToPeerManager peerToPeerManager;

        protected BasePeerToPeerObject() : base()
        {
            // Do nothing
        }

        protected override void Setup(IInitialiser initialiser)
        {
            base.Setup(initialiser);
            // Stored once here. The forwarding members below dereference it, so they work only
            // after Setup, and a second Setup replaces it.
            peerToPeerManager = initialiser.GetManager<PeerToPeerManager>();
            return;
        }
        #region IPeerToPeerSender Implementation
        public void SendToServerOnly(IPeerToPeerMessage message, PeerToPeerSocket socket)
        {
            peerToPeerManager.SendToServerOnly(message, socket);
        }

        public void SendToAllClients(IPeerToPeerMessage message, PeerToPeerSocket socket)
        {
            peerToPeerManager.SendToAllClients(message, socket);
        }

        public void SendToSingleClient(IPeerToPeerMessage message, IPeerToPeerConnectionId clientConnectionId, PeerToPeerSocket socket)
        {
            peerToPeerManager.SendToSingleClient(message, clientConnectionId, socket);
        }
        #endregion
        #region IPeerToPeerMachine Implementation
        public bool hasConnection { get { return peerToPeerManager.hasConnection; } }

        public bool isClientMachine { get { return peerToPeerManager.isClientMachine; } }

        public bool isServerMachine { get { return peerToPeerManager.isServerMachine; } }

        public IPeerToPeerConnectionId clientConnectionId { get { return peerToPeerManager.clientConnectionId; } }

        public IPeerToPeerConnectionId serverConnectionId { get { return peerToPeerManager.serverConnectionId; } }
        #endregion
    }
}
