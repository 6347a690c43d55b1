/*
 * A notification carrying a network id together with a reference to its
 * BasePeerToPeerMachineBehaviour, both fixed at construction.
 */
using Lanvivia.Networking.PeerToPeer.NetIDManager;
using Lanvivia.StateManagement;

namespace Lanvivia.Networking.PeerToPeer {
    public class MachineReadyNotification : BaseNotificationWithPeerToPeerId {
        public readonly BasePeerToPeerMachineBehaviour machineBehaviour;

        public MachineReadyNotification(IPeerToPeerInstanceId networkId, BasePeerToPeerMachineBehaviour machineBehaviour) : base(networkId) {
                this.machineBehaviour = machineBehaviour;
        }
    }
}
