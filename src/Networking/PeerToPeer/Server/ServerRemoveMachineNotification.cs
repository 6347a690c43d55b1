/*
 * Notification that a machine is being removed; the constructor's playerId argument becomes
 * machineId.
 */
using Lanvivia.NotificationManagement;

namespace Lanvivia.Networking.PeerToPeer.Server
{
    /// <summary>
    /// Implements INotification directly rather than deriving from BaseNotification.
    /// </summary>
    public class ServerRemoveMachineNotification : INotification
    {
        public ServerRemoveMachineNotification(IPeerToPeerMachineId playerId)
        {
            machineId = playerId;
        }

        public IPeerToPeerMachineId machineId
        {
            get;
            private set;
        }
    }
}
