/*
 * Spawns networked objects on the server side. It listens for machine add and remove notifications
 * and for spawn-prefab messages. It loads each prefab by name, from assetCache when set and
 * otherwise through the AssetManager. It instantiates the prefab, gives its PeerToPeerIdentity
 * server authority, tells the server connection to spawn it, then sets up its peer-to-peer
 * behaviours. Two maps keyed by machine id track each machine's prefab and live instance.
 * Manipulation.SetConnection must supply the machine and server connection before the delegating
 * IPeerToPeerMachine properties or any spawn path are used, because those read the two fields
 * directly.
 */
using System;
using Lanvivia.AssetManagement;
using Lanvivia.Collections.Generic;
using Lanvivia.Hierarchy;
using Lanvivia.Pattern;
using UnityEngine;
using Lanvivia.NotificationManagement;

namespace Lanvivia.Networking.PeerToPeer.Server
{
    public abstract class BaseSpawnController : BaseNotificationController, IPeerToPeerMachine
    {
        /// <summary>
        /// Static helper that can set the controller's private machine and connection fields from
        /// outside the class.
        /// </summary>
        public static class Manipulation
        {
            /// <summary>
            /// Registers whatever machinePrefab holds at call time, so RegisterMachinePrefab must
            /// run first for the intended prefab to reach the connection.
            /// </summary>
            public static void SetConnection(BaseSpawnController spawnController, IPeerToPeerMachine machine, IPeerToPeerServerConnection serverConnection)
            {
                GameObject machinePrefab = spawnController.machinePrefab;

                spawnController.machine = machine;
                spawnController.serverConnection = serverConnection;

                serverConnection.RegisterMachinePrefabForSpawning(machinePrefab);
            }
        }

        /// <summary>
        /// Filled in OnServerAddMachine and cleared in OnServerRemoveMachine; GetMachinePrefab
        /// reads it.
        /// </summary>
        private Dictionary<IPeerToPeerMachineId, GameObject> prefabsByMachineId;

        /// <summary>
        /// Holds the GameObject that InstantiateMachine produced for each machine id, from
        /// SpawnMachine until UnspawnMachine.
        /// </summary>
        private Dictionary<IPeerToPeerMachineId, GameObject> instancesByMachineId;

        /// <summary>
        /// The first machine id added while this field is null becomes the local one. It is reset
        /// to null when that same id is removed.
        /// </summary>
        private IPeerToPeerMachineId localMachineId;

        private IPeerToPeerMachine machine;
        private IPeerToPeerServerConnection serverConnection;

        /// <summary>
        /// When non-null, LoadPrefab serves prefabs synchronously from this cache instead of
        /// loading them through the AssetManager.
        /// </summary>
        protected IAssetCacheQuerying assetCache;

        protected IInitialiser initialiser { get; private set; }

        protected BaseSpawnController()
        { }

        public UnityEngine.GameObject machinePrefab
        {
            get;
            set;
        }

        protected AssetManager assetManager
        {
            get;
            set;
        }

        /// <summary>
        /// Creates both maps before the four listeners are registered, so a handler never runs
        /// against missing maps. The AssetManager is taken from the initialiser here.
        /// </summary>
        protected override void Setup(IInitialiser initialiser)
        {
            base.Setup(initialiser);

            this.initialiser = initialiser;
            assetManager = initialiser.GetManager<AssetManager>();

            prefabsByMachineId = new DeferredDictionary<IPeerToPeerMachineId, GameObject>();
            instancesByMachineId = new DeferredDictionary<IPeerToPeerMachineId, GameObject>();

            this.Listen<ServerAddMachineNotification>(this, OnServerAddMachine);
            this.Listen<ServerRemoveMachineNotification>(this, OnServerRemoveMachine);

            this.Listen<ServerSpawnPrefabMessage>(this, OnServerSpawnPrefab);
            this.Listen<ServerSpawnPhysicsPrefabMessage>(this, OnServerSpawnPhysicsPrefab);
        }

        /// <summary>
        /// On a client-only machine this is true only for clientConnectionId. On a machine that is
        /// both client and server, either id matches.
        /// </summary>
        protected bool IsLocalConnectionId(IPeerToPeerConnectionId connectionId)
        {
            return (isClientMachine && connectionId.Equals(clientConnectionId)) ||
                   (isServerMachine && connectionId.Equals(serverConnectionId));
        }

        /// <summary>
        /// SpawnMachine records the gameObject of the behaviour this returns. UnspawnMachine calls
        /// DestroyMachine before it unspawns the recorded instance.
        /// </summary>
        protected abstract BasePeerToPeerBehaviour InstantiateMachine(IPeerToPeerConnectionId authorityId, GameObject prefab, IPeerToPeerMachineId machineId);
        protected abstract void DestroyMachine(IPeerToPeerMachineId machineId);

        // IPeerToPeerMachine

        public bool hasConnection
        {
            // Like the other IPeerToPeerMachine properties below, this delegates to the machine
            // set by Manipulation.SetConnection and throws NullReferenceException before that.
            get
            {
                return machine.hasConnection;
            }
        }

        public bool isClientMachine
        {
            get
            {
                return machine.isClientMachine;
            }
        }

        public bool isServerMachine
        {
            get
            {
                return machine.isServerMachine;
            }
        }

        public IPeerToPeerConnectionId clientConnectionId
        {
            get
            {
                return machine.clientConnectionId;
            }
        }

        public IPeerToPeerConnectionId serverConnectionId
        {
            get
            {
                return machine.serverConnectionId;
            }
        }

        /// <summary>
        /// The pose comes from the message and the object is created with no parent. The prefab
        /// must carry a PeerToPeerIdentity, or GetComponent returns null and SetupServer throws.
        /// The order matters: authority is set before postInstantiateAction runs, the action runs
        /// before the network spawn, and behaviours are set up last, after the spawn.
        /// </summary>
        protected GameObject InstantiateSpawnedGameObject(IPeerToPeerConnectionId authorityId, GameObject prefab, BaseSpawnSpatialMessage message, Action<GameObject> postInstantiateAction)
        {
            Vector3 position = message.position;
            Quaternion rotation = message.rotation;

            GameObject spawned = HierarchyHelper.Instantiate(initialiser, prefab, position, rotation, null);

            PeerToPeerIdentity identity = spawned.GetComponent<PeerToPeerIdentity>();

            identity.SetupServer(initialiser, authorityId);

            if (postInstantiateAction != null)
            {
                postInstantiateAction(spawned);
            }

            serverConnection.SpawnGameObject(authorityId, spawned);

            BasePeerToPeerBehaviour.SetupBehaviours(initialiser, isClientMachine, isServerMachine, spawned);

            return spawned;
        }

        /// <summary>
        /// Follows the same sequence as the message overload, but takes the position and rotation
        /// directly.
        /// </summary>
        protected GameObject InstantiateSpawnedGameObject(IPeerToPeerConnectionId authorityId, GameObject prefab, Vector3 position, Quaternion rotation, Action<GameObject> postInstantiateAction)
        {
            GameObject spawned = HierarchyHelper.Instantiate(initialiser, prefab, position, rotation, null);

            PeerToPeerIdentity identity = spawned.GetComponent<PeerToPeerIdentity>();

            identity.SetupServer(initialiser, authorityId);

            if (postInstantiateAction != null)
            {
                postInstantiateAction(spawned);
            }

            serverConnection.SpawnGameObject(authorityId, spawned);

            BasePeerToPeerBehaviour.SetupBehaviours(initialiser, isClientMachine, isServerMachine, spawned);

            return spawned;
        }

        /// <summary>
        /// Unspawns by network instance id rather than by GameObject.
        /// </summary>
        protected void DestroySpawnedGameObject(IPeerToPeerInstanceId networkId)
        {
            serverConnection.UnspawnGameObject(networkId);
        }

        /// <summary>
        /// Only stores the prefab; registration with the connection happens in
        /// Manipulation.SetConnection.
        /// </summary>
        public void RegisterMachinePrefab(GameObject prefab)
        {
            machinePrefab = prefab;
        }

        /// <summary>
        /// Machine objects are created without a position or rotation. They are spawned with
        /// SpawnMachine, keyed by machine id, rather than with SpawnGameObject.
        /// </summary>
        protected GameObject InstantiateMachineGameObject(IPeerToPeerConnectionId authorityId, GameObject prefab, IPeerToPeerMachineId machineId, Action<GameObject> postInstantiateAction)
        {
            GameObject spawned = HierarchyHelper.Instantiate(initialiser, prefab, null);

            PeerToPeerIdentity identity = spawned.GetComponent<PeerToPeerIdentity>();

            identity.SetupServer(initialiser, authorityId);

            if (postInstantiateAction != null)
            {
                postInstantiateAction(spawned);
            }

            serverConnection.SpawnMachine(machineId, spawned);

            BasePeerToPeerBehaviour.SetupBehaviours(initialiser, isClientMachine, isServerMachine, spawned);

            return spawned;
        }

        /// <summary>
        /// Builds the object through the subclass hook, then records its GameObject so
        /// UnspawnMachine and GetMachineGameObject can find it later.
        /// </summary>
        private void SpawnMachine(IPeerToPeerConnectionId authorityId, GameObject prefab, IPeerToPeerMachineId machineId)
        {
            BasePeerToPeerBehaviour machineBehaviour = InstantiateMachine(authorityId, prefab, machineId);

            GameObject machineGameObject = machineBehaviour.gameObject;

            instancesByMachineId.Add(machineId, machineGameObject);
        }

        /// <summary>
        /// Reads the instance before DestroyMachine runs, then unspawns that GameObject and drops
        /// its map entry last.
        /// </summary>
        private void UnspawnMachine(IPeerToPeerMachineId machineId)
        {
            GameObject machineGameObject = instancesByMachineId[machineId];

            DestroyMachine(machineId);

            serverConnection.UnspawnGameObject(machineGameObject);

            instancesByMachineId.Remove(machineId);
        }

        public GameObject GetMachinePrefab(IPeerToPeerMachineId machineId)
        {
            return prefabsByMachineId[machineId];
        }

        public GameObject GetMachineGameObject(IPeerToPeerMachineId machineId)
        {
            return instancesByMachineId[machineId];
        }

        /// <summary>
        /// Returns the asset manager's handle when loading asynchronously. Returns null when the
        /// prefab comes from assetCache, in which case onLoadComplete has already run before the
        /// return.
        /// </summary>
        public AssetManager.IHandle LoadPrefab(string prefabName, Action<GameObject> onLoadComplete)
        {
            if (assetCache == null)
            {
                // The GameObject has not been loaded. We need to load it.

                Action<GameObject> loadCompleteHandler =
                    (GameObject prefab) =>
                    {
                        // The wrapper lambda adds no behaviour of its own; it only adapts
                        // onLoadComplete to the callback object's form.
                        onLoadComplete(prefab);
                    };

                IAsynchronousOperation<GameObject> callbacks = new DefaultAsynchronousOperation<GameObject>(loadCompleteHandler);

                // When returned the object won't have been loaded yet.
                return assetManager.LoadAsset<GameObject>(prefabName, callbacks);
            }
            else
            {
                // The GameObject has already been loaded, so use that.

                GameObject prefab = assetCache.GetAsset<GameObject>(prefabName);

                onLoadComplete(prefab);

                return null;
            }
        }

        /// <summary>
        /// The prefab is recorded before spawning, so GetMachinePrefab already works during
        /// InstantiateMachine.
        /// </summary>
        private void OnServerAddMachine(ServerAddMachineNotification notification)
        {
            IPeerToPeerConnectionId connectionId = notification.connectionId;
            IPeerToPeerMachineId machineId = notification.machineId;
            GameObject prefab = notification.prefab;

            // Example: machines A then B are added, so localMachineId is A. When A is removed it
            // becomes null, and the next machine added, C, becomes local.
            localMachineId = localMachineId ?? machineId;

            prefabsByMachineId.Add(machineId, prefab);

            SpawnMachine(connectionId, prefab, machineId);
        }

        /// <summary>
        /// The instance is unspawned first; the prefab entry and the local id are cleared
        /// afterwards.
        /// </summary>
        private void OnServerRemoveMachine(ServerRemoveMachineNotification notification)
        {
            IPeerToPeerMachineId machineId = notification.machineId;

            UnspawnMachine(machineId);

            prefabsByMachineId.Remove(machineId);

            if (machineId.Equals(localMachineId))
            {
                localMachineId = null;
            }
        }

        /// <summary>
        /// The spawn happens inside the load callback, so with an asynchronous load the object and
        /// its notification appear only after the prefab has finished loading.
        /// </summary>
        private void OnServerSpawnPrefab(ServerSpawnPrefabMessage message)
        {
            Action<GameObject> loadCompleteHandler =
                (GameObject prefab) =>
                {
                    IPeerToPeerConnectionId authorityId = message.authorityId;

                    GameObject gameObject = InstantiateSpawnedGameObject(authorityId, prefab, message, null);

                    INotification spawnNotification = new ServerSpawnGameObjectNotification(gameObject);

                    Trigger(spawnNotification);
                };

            string prefabName = message.prefabName;

            LoadPrefab(prefabName, loadCompleteHandler);
        }

        /// <summary>
        /// Requires the prefab to carry a Rigidbody, or setting the velocity throws
        /// NullReferenceException.
        /// </summary>
        private void OnServerSpawnPhysicsPrefab(ServerSpawnPhysicsPrefabMessage message)
        {
            Action<GameObject> loadCompleteHandler =
                (GameObject prefab) =>
                {
                    IPeerToPeerConnectionId authorityId = message.authorityId;

                    GameObject gameObject = InstantiateSpawnedGameObject(authorityId, prefab, message, null);

                    Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();

                    INotification spawnNotification = new ServerSpawnGameObjectNotification(gameObject);

                    // The velocity is applied after the network spawn and behaviour setup but
                    // before listeners are notified.
                    rigidbody.velocity = message.initialVelocity;

                    Trigger(spawnNotification);
                };

            string prefabName = message.prefabName;

            LoadPrefab(prefabName, loadCompleteHandler);
        }
    }
}
