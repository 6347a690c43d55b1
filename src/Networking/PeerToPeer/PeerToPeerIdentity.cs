/*
 * Decides whether the local peer has authority over a networked object by asking the peer-to-peer
 * manager whether the object's connection id is one of this peer's. Setup must run before
 * hasAuthority is read, because Setup fetches the manager. SetupServer runs Setup and then stores
 * the connection id that hasAuthority checks.
 */
using Lanvivia.Hierarchy;
using Lanvivia.Networking.PeerToPeer.Unet;
using UnityEngine.Networking;

namespace Lanvivia.Networking.PeerToPeer
{
    public sealed class PeerToPeerIdentity :
        UnetIdentity,
        IPeerToPeerIdentity
    {
        private PeerToPeerManager peerToPeerManager;

        public PeerToPeerIdentity()
        {
        }
        /// <summary>
        /// Reading this before Setup has run dereferences a null manager and throws.
        /// </summary>
        public bool hasAuthority { get { return peerToPeerManager.IsLocalConnectionId(connectionId); } }

        public override void Setup(IInitialiser initialiser)
        {
            base.Setup(initialiser);

            peerToPeerManager = initialiser.GetManager<PeerToPeerManager>();
        }

        public void SetupServer(
            IInitialiser initialiser,
            IPeerToPeerConnectionId connectionId)
        {
            Setup(initialiser);

            this.connectionId = connectionId;
        }

        private void UNetVersion()
        {
        }
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
