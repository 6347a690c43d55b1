using Lanvivia.Hierarchy;
using Lanvivia.Networking.PeerToPeer;
using Lanvivia.Networking.PeerToPeer.Client;
using Lanvivia.Networking.PeerToPeer.Server;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The game's spawn controller: each machine is an instance of the shipped machine prefab,
    /// which clients are given to spawn the machines of a remote host.
    /// </summary>
    public class GameSpawnController : BaseSpawnController
    {
        public const string MachinePrefabName = "Machine";

        protected override void Setup(IInitialiser initialiser)
        {
            base.Setup(initialiser);

            LoadPrefab(MachinePrefabName, prefab =>
            {
                RegisterMachinePrefab(prefab);
                initialiser.GetManager<PeerToPeerManager>().RegisterPrefabForSpawning(prefab);
            });
            // A connection's registrations end with it, so each new client connection is given it.
            this.Listen<ClientConnectedToServerNotification>(this, notification =>
            {
                if (machinePrefab != null)
                    initialiser.GetManager<PeerToPeerManager>().RegisterPrefabForSpawning(machinePrefab);
            });
        }

        protected override void OnInitialisationComplete()
        {
        }

        protected override BasePeerToPeerBehaviour InstantiateMachine(IPeerToPeerConnectionId authorityId, GameObject prefab, IPeerToPeerMachineId machineId)
        {
            return InstantiateMachineGameObject(authorityId, prefab, machineId, null).GetComponent<BasePeerToPeerBehaviour>();
        }

        protected override void DestroyMachine(IPeerToPeerMachineId machineId)
        {
        }
    }
}
