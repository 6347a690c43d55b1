/*
 * Notification that a machine has been added on the server. It carries the owning connection id,
 * the machine's prefab and its machine id. BaseSpawnController records the prefab and spawns the
 * machine from it.
 */
using Lanvivia.NotificationManagement;
using Lanvivia.Pattern;
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer.Server
{
    public class ServerAddMachineNotification : BaseNotification
    {
        /// <summary>
        /// All three values are set only here; the properties have private setters.
        /// </summary>
        public ServerAddMachineNotification(IPeerToPeerConnectionId connectionId, GameObject prefab,
                                            IPeerToPeerMachineId machineId)
        {
            this.connectionId = connectionId;

            this.prefab = prefab;

            this.machineId = machineId;
        }

        public IPeerToPeerConnectionId connectionId
        {
            get;
            private set;
        }

        public IPeerToPeerMachineId machineId
        {
            get;
            private set;
        }

        public GameObject prefab
        {
            get;
            private set;
        }
    }
}
