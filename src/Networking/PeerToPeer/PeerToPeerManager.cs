/*
 * Runs this machine's peer-to-peer session on the UNET wrapper as a client, a server or both. The
 * roles come from which controllers exist: notifications create the client controller when a
 * client connects and the server controller when the server starts, and remove them on disconnect
 * or stop. hasConnection and the role properties read those fields. Messages, spawning and
 * matchmaking calls are passed to the connection or lazily created matchmaker that applies. The
 * first activation sets up the UnetManager, its HUD, stats and listeners. Later activations set up
 * behaviours in scenes loaded since then, and shutdown destroys behaviours, stops any match, then
 * destroys the UnetManager.
 */
using System;
using UnityEngine;
using Lanvivia.Timing;
using Lanvivia.Dependencies;
using Lanvivia.Diagnostics;
using Lanvivia.Helper;
using Lanvivia.Hierarchy;
using Lanvivia.CodeGeneration;
using Lanvivia.Collections.Generic;
using Lanvivia.Collections.Generic.Extensions;
using Lanvivia.NotificationManagement;
using Lanvivia.SceneManagement;
using Lanvivia.Serialisation;
using Lanvivia.UnityWrapper;
using Lanvivia.Networking.Common.Diagnostics.Stats;
using Lanvivia.Networking.Common.Messaging;
using Lanvivia.Networking.PeerToPeer.Client;
using Lanvivia.Networking.PeerToPeer.Matchmaking;
using Lanvivia.Networking.PeerToPeer.Server;
using Lanvivia.Networking.PeerToPeer.Unet;

namespace Lanvivia.Networking.PeerToPeer
{
    public class PeerToPeerManager :
        Manager,
        IPeerToPeerSender,
        IPeerToPeerMachine,
        IPeerToPeerMatchmaking,
        IPeerToPeerSpawning
    {
        public PeerToPeerManager()
        {
        }

        //// Public Properties
        public IPeerToPeerMessageStatsHandler incomingMessageStats
        {
            get
            {
                return internalIncomingMessageStats;
            }
        }

        public IPeerToPeerMessageStatsHandler outgoingMessageStats
        {
            get
            {
                return internalOutgoingMessageStats;
            }
        }

        //// Public Methods
        public TController AcquireSpawnController<TController>()
            where TController : BaseSpawnController
        {
            // The first call fixes the controller's type. A later call with another TController
            // returns the existing one, and the cast then throws.
            if (spawnController == null)
            {
                spawnController = BaseNotificationObject.Create<TController>(Initialiser);
            }

            return (TController)spawnController;
        }

        public void EnableNetworkHud(bool enableHud)
        {
            unityNetworkManager.GetComponent<UnetManagerHud>().enabled = enableHud;
        }

        //// Private Methods
        private void ShutdownClient()
        {
            unityNetworkManager.StopClient();
            // The disconnect listener is added only when a client connects, so it is removed
            // together with the client.
            this.StopListener<ClientDisconnectedFromServerNotification>(this);

            // DisposeAndMakeDefault sets the field back to its default, null, which is what
            // hasConnection and the role properties test. The UnetManager disposes the connection.
            DisposableHelper.DisposeAndMakeDefault(ref clientController);
            clientConnection = null;
        }

        private void ShutdownServer()
        {
            unityNetworkManager.StopServer();

            DisposableHelper.DisposeAndMakeDefault(ref serverController);
            serverConnection = null;
        }

        private void HandleMatchmakerDestruction(Action onDestructionComplete)
        {
            // Disposing sets the field to null, so the matchmaker property creates a fresh
            // matchmaker on its next use.
            DisposableHelper.DisposeAndMakeDefault(ref unityMatchmaker);

            if (onDestructionComplete != null)
            {
                onDestructionComplete();
            }
        }

        private void ShutdownMatchmaker(Action onShutdownComplete)
        {
            // With no match in progress the matchmaker is disposed at once. Otherwise the match is
            // stopped first, and disposal runs from its completion.
            if (matchInProgress == null)
            {
                HandleMatchmakerDestruction(onShutdownComplete);
            }
            else
            {
                Action<DestroyMatchResponse> onComplete = match =>
                {
                    HandleMatchmakerDestruction(onShutdownComplete);
                };
                IAsynchronousOperation<DestroyMatchResponse> callbacks = new DefaultAsynchronousOperation<DestroyMatchResponse>(onComplete);

                StopMatch(matchInProgress, callbacks);
            }
        }

        private void InitialisePeerToPeerIdentities(SceneManager.IScene scene)
        {
            // Identities are set up as soon as a scene loads, with the server's connection id.
            // Behaviours wait for the next activation, because Setup reads the role properties.
            GameObject[] rootGameObjects = scene.RootGameObjectList;
            foreach (GameObject rootGameObject in rootGameObjects)
            {
                PeerToPeerIdentity[] identities = rootGameObject.GetComponentsInChildren<PeerToPeerIdentity>(includeInactive: true);
                foreach (PeerToPeerIdentity identity in identities)
                {
                    identity.SetupServer(Initialiser, serverConnectionId);
                }
            }
        }

        private void InitialisePeerToPeerBehaviours(SceneManager.IScene scene)
        {
            GameObject[] rootGameObjects = scene.RootGameObjectList;
            foreach (GameObject rootGameObject in rootGameObjects)
            {
                BasePeerToPeerBehaviour[] behaviours = rootGameObject.GetComponentsInChildren<BasePeerToPeerBehaviour>(includeInactive: true);
                foreach (BasePeerToPeerBehaviour behaviour in behaviours)
                {
                    // Both role properties throw while neither controller exists, so this runs
                    // only once a connection has been made.
                    behaviour.Setup(Initialiser, isClientMachine, isServerMachine);
                }
            }
        }

        private void ShutdownPeerToPeerBehaviours()
        {
            // Finds every behaviour, not only those in tracked scenes, and destroys its whole
            // GameObject.
            BasePeerToPeerBehaviour[] behaviours = GameObject.FindObjectsOfType<BasePeerToPeerBehaviour>();
            foreach (BasePeerToPeerBehaviour behaviour in behaviours)
            {
                GameObject gameObject = behaviour.gameObject;
                HierarchyHelper.Destroy(gameObject);
            }
        }

        private void OnSceneLoaded(SceneLoadedNotification notification)
        {
            SceneManager.IScene scene = notification.scene;
            InitialisePeerToPeerIdentities(scene);

            // Kept until the next non-first OnActivate, which sets up the scene's behaviours and
            // clears the list.
            scenesLoaded.Add(scene);
        }

        private void OnClientConnectedToServer(ClientConnectedToServerNotification notification)
        {
            IPeerToPeerClientConnection connection = notification.connection;
            // Accepts the connection when no server is running (a plain client), or when a server
            // is running and a non-null connection arrives before any client controller exists (a
            // host's own client). A second notification on a host is therefore ignored.
            if (serverController == null || (connection != null && clientController == null))
            {
                clientConnection = connection;
                clientController = ClientController.Create(Initialiser, monotonicTimeSynchronisation);

                // Prefabs registered before any client connection existed are handed over now,
                // once each.
                foreach (GameObject clientPrefab in unregisteredClientPrefabs)
                {
                    clientConnection.RegisterPrefabForSpawning(clientPrefab);
                }
                unregisteredClientPrefabs.Clear();

                // Listening starts only now, so disconnect notifications before a client exists
                // are not handled.
                this.Listen<ClientDisconnectedFromServerNotification>(this, OnClientDisconnectedFromServer);
            }
        }

        private void OnClientDisconnectedFromServer(ClientDisconnectedFromServerNotification notification)
        {
            IPeerToPeerConnectionId connectionId = notification.connectionId;
            // Only the local client's own disconnect tears down client state. clientConnection
            // itself is disposed by the UnetManager, so it is only dropped here.
            if (connectionId.Equals(clientConnectionId))
            {
                this.StopListener<ClientDisconnectedFromServerNotification>(this);
                DisposableHelper.DisposeAndMakeDefault(ref clientController);
                clientConnection = null;

                // Losing the client connection ends the match from this machine's side, so
                // ShutdownMatchmaker will not try to stop it.
                matchInProgress = null;
            }
        }

        private void OnServerAddPlayer(ServerAddMachineNotification notification)
        {
            if (spawnController == null)
            {
                // A player can join only after AcquireSpawnController has been called.
                throw new InvalidOperationException("You haven't registered a spawn-controller.");
            }
        }

        private void OnServerHasNewClientReady(ServerHasNewClientReadyNotification notification)
        {
            IPeerToPeerConnectionId connectionId = notification.connectionId;

            // Each ready client gets the server's current monotonic time once, over the reliable
            // socket.
            TimeSyncMessage timeMessage = new TimeSyncMessage(MonotonicTime.now);
            SendToSingleClient(timeMessage, connectionId, PeerToPeerSocket.Reliable);
        }

        protected void OnServerStarted(ServerStartedNotification notification)
        {
            serverConnection = notification.connection;
            serverController = ServerController.Create(Initialiser, serverConnection);
            // Hands the server connection to the spawn controller, which holds state that only
            // exists while a server is running.
            BaseSpawnController.Manipulation.SetConnection(spawnController, this, serverConnection);

            // These listeners live only as long as the server; OnServerStopped removes all three.
            this.Listen<ServerHasNewClientReadyNotification>(this, OnServerHasNewClientReady);
            this.Listen<ServerStoppedNotification>(this, OnServerStopped);
            this.Listen<ServerAddMachineNotification>(this, OnServerAddPlayer);
        }

        private void OnServerStopped(ServerStoppedNotification notification)
        {
            this.StopListener<ServerHasNewClientReadyNotification>(this);
            this.StopListener<ServerStoppedNotification>(this);
            this.StopListener<ServerAddMachineNotification>(this);

            // The spawn controller is server-side state, so it goes with the server, however the
            // server stopped. AcquireSpawnController creates a new one on its next call.
            DisposableHelper.DisposeAndMakeDefault(ref spawnController);
            DisposableHelper.DisposeAndMakeDefault(ref serverController);

            // Clearing the match here means a later shutdown does not ask the matchmaker to stop a
            // match whose server is gone.
            matchInProgress = null;
        }

        //// IPeerToPeerMachine
        public bool IsLocalConnectionId(IPeerToPeerConnectionId connectionId)
        {
            // The server side's own id is the fixed server id, and the client side's is its
            // connection's id. On a host both are checked.
            return (
                (isServerMachine && connectionId.Equals(serverConnectionId)) ||
                (isClientMachine && connectionId.Equals(clientConnectionId))
            );
        }

        public bool hasConnection
        {
            get
            {
                return (serverController != null || clientController != null);
            }
        }

        public bool isServerMachine
        {
            get
            {
                // The server controller wins, so on a host this returns true even though a client
                // controller also exists. The property throws instead of returning false when
                // there is no connection; callers check hasConnection first.
                if (serverController != null)
                {
                    return true;
                }

                if (clientController == null)
                {
                    throw new InvalidOperationException("Neither client nor server connections have been established - you're calling this code before we have a valid network connection.");
                }

                return false;
            }
        }

        public bool isClientMachine
        {
            get
            {
                // On a host this returns true as well, because both controllers exist.
                if (clientController != null)
                {
                    return true;
                }

                if (serverController == null)
                {
                    throw new InvalidOperationException("Neither client nor server connections have been established - you're calling this code before we have a valid network connection.");
                }

                return false;
            }
        }

        public IPeerToPeerConnectionId clientConnectionId
        {
            get
            {
                // Valid only while a client connection exists; after ShutdownClient the connection
                // is null.
                return clientConnection.connectionId;
            }
        }

        public IPeerToPeerConnectionId serverConnectionId
        {
            get
            {
                return UnetConnectionId.serverId;
            }
        }

        //// IPeerToPeerSender
        public void SendToServerOnly(IPeerToPeerMessage message, PeerToPeerSocket socket)
        {
            // A host sends through its client connection, because isClientMachine is tested first.
            if (isClientMachine)
            {
                clientConnection.SendToServerOnly(message, socket);
            }
            else if (isServerMachine)
            {
                serverConnection.SendToServerOnly(message, socket);
            }
        }

        public void SendToAllClients(IPeerToPeerMessage message, PeerToPeerSocket socket)
        {
            // Here the server connection is tested first, so a host sends through the server
            // connection directly.
            if (isServerMachine)
            {
                serverConnection.SendToAllClients(message, socket);
            }
            else if (isClientMachine)
            {
                clientConnection.SendToAllClients(message, socket);
            }
        }

        public void SendToSingleClient(IPeerToPeerMessage message, IPeerToPeerConnectionId clientConnectionId, PeerToPeerSocket socket)
        {
            if (isServerMachine)
            {
                serverConnection.SendToSingleClient(message, clientConnectionId, socket);
            }
            else if (isClientMachine)
            {
                clientConnection.SendToSingleClient(message, clientConnectionId, socket);
            }
        }

        //// IPeerToPeerMatchmaking
        public void BeginFindingMatch(FindMatchRequest query, IAsynchronousOperation<FindMatchReponse> callbacks)
        {
            matchmaker.BeginFindingMatch(query, callbacks);
        }

        public void BeginCreatingMatch(CreateMatchRequest request, IAsynchronousOperation<CreateMatchResponse> callbacks)
        {
            matchmaker.BeginCreatingMatch(request, callbacks);
        }

        public void BeginJoiningMatch(JoinMatchRequest request, IAsynchronousOperation<JoinMatchResponse> callbacks)
        {
            matchmaker.BeginJoiningMatch(request, callbacks);
        }

        public void EndCreatingMatch(IPeerToPeerMatch match)
        {
            matchmaker.EndCreatingMatch(match);

            // Remembered so that shutdown can stop the match before disposing the matchmaker.
            matchInProgress = match;
        }


        public void EndJoiningMatch(IPeerToPeerMatch match)
        {
            matchmaker.EndJoiningMatch(match);

            matchInProgress = match;
        }

        private void HandleMatchDestroyed(DestroyMatchResponse response, IAsynchronousOperation<DestroyMatchResponse> callbacks)
        {
            Action onMatchmakerDestroyed = () =>
            {
                callbacks.OnComplete(response);
            };

            // The roles are read before anything is shut down. ShutdownClient and ShutdownServer
            // clear the controllers, after which the role properties would throw.
            bool wasClientMachine = isClientMachine;
            bool wasServerMachine = isServerMachine;

            if (wasClientMachine)
            {
                ShutdownClient();
            }
            if (wasServerMachine)
            {
                ShutdownServer();
            }

            // The caller's OnComplete runs only after the matchmaker has been disposed, so it sees
            // the session fully torn down.
            matchInProgress = null;
            HandleMatchmakerDestruction(onMatchmakerDestroyed);
        }

        public void StopMatch(IPeerToPeerMatch match, IAsynchronousOperation<DestroyMatchResponse> callbacks)
        {
            if (hasConnection)
            {
                // Only the server asks the matchmaker to destroy the match. The caller's failure,
                // exception and cancel handlers are chained in directly, and only success goes on
                // to local teardown.
                if (isServerMachine)
                {
                    Action<DestroyMatchResponse> onComplete = response =>
                    {
                        HandleMatchDestroyed(response, callbacks);
                    };

                    DefaultAsynchronousOperation<DestroyMatchResponse> deferredCallbacks = new DefaultAsynchronousOperation<DestroyMatchResponse>(onComplete);
                    deferredCallbacks.failedAction += callbacks.OnFailed;
                    deferredCallbacks.exceptionAction += callbacks.OnException;
                    deferredCallbacks.cancelAction += callbacks.OnCancel;

                    matchmaker.StopMatch(match, deferredCallbacks);
                }
                else
                {
                    // A pure client leaves the match locally, with a response built here instead
                    // of one from the matchmaker.
                    DestroyMatchResponse response = new DestroyMatchResponse(match);
                    HandleMatchDestroyed(response, callbacks);
                }
            }
            else
            {
                // With no connection there is nothing to shut down except the matchmaker itself.
                DestroyMatchResponse response = new DestroyMatchResponse(match);
                Action onMatchmakerDestroyed = () =>
                {
                    callbacks.OnComplete(response);
                };
                HandleMatchmakerDestruction(onMatchmakerDestroyed);
            }
        }

        //// IPeerToPeerSpawning
        public void RegisterPrefabForSpawning(GameObject prefab)
        {
            // Until a client connects, prefabs are queued. The HashSet keeps a prefab registered
            // twice only once.
            if (clientConnection == null)
            {
                unregisteredClientPrefabs.Add(prefab);
            }
            else
            {
                clientConnection.RegisterPrefabForSpawning(prefab);
            }
        }

        public void UnregisterPrefabForSpawning(GameObject prefab)
        {
            // Throws when no connection exists. It also does nothing to prefabs still queued in
            // unregisteredClientPrefabs.
            if (isClientMachine)
            {
                clientConnection.UnregisterPrefabForSpawning(prefab);
            }
        }

        public void ResetPrefabsForSpawning()
        {
            if (isClientMachine)
            {
                clientConnection.ResetPrefabsForSpawning();
            }
        }

        //// Message Stats Handling
        private void OnMessageReceived(Type messageType, PeerToPeerStatsGathering statsGathering)
        {
            // Called by the UnetManager for each received message; counts are kept per message
            // type.
            this.internalIncomingMessageStats.AddMessage(messageType, statsGathering);
        }

        private void OnMessageReadyToSend(Type messageType, PeerToPeerStatsGathering statsGathering)
        {
            this.internalOutgoingMessageStats.AddMessage(messageType, statsGathering);
        }

        public MonotonicTime synchronisedNow
        {
            get
            {
                return monotonicTimeSynchronisation.now;
            }
        }

        //// Protected Callbacks
        protected override void OnActivate(bool firstActivation)
        {
            base.OnActivate(firstActivation);

            if (firstActivation)
            {
                UnetManager manager = HierarchyHelper.GetChildOfLanviviaRoot<UnetManager>();
                UnetManagerHud hud = manager.gameObject.AddComponent<UnetManagerHud>();

                manager.Setup(Initialiser);
                manager.onMessageReadyToSend += OnMessageReadyToSend;
                manager.onMessageReceived += OnMessageReceived;
                unityNetworkManager = manager;

                hud.enabled = false;
                // Scales the HUD with the screen width: a 1600-pixel-wide screen gives a scale of
                // 4.
                hud.scale = Screen.width / 400f;
                hud.offsetY = 100;

                this.internalIncomingMessageStats = new PeerToPeerMessageStatsHandler();
                this.internalOutgoingMessageStats = new PeerToPeerMessageStatsHandler();
                this.monotonicTimeSynchronisation = new MonotonicTimeSynchronisation();
                this.scenesLoaded = new DeferredList<SceneManager.IScene>();

                this.Listen<ClientConnectedToServerNotification>(this, OnClientConnectedToServer);
                this.Listen<ServerStartedNotification>(this, OnServerStarted);
                this.Listen<SceneLoadedNotification>(this, OnSceneLoaded);
            }
            else
            {
                // Every activation after the first sets up behaviours in the scenes loaded since
                // the previous one, then forgets those scenes.
                foreach (SceneManager.IScene scene in scenesLoaded)
                {
                    InitialisePeerToPeerBehaviours(scene);
                }
                scenesLoaded.Clear();
            }
        }

        protected override void OnShutdown()
        {
            // Runs only once the matchmaker has finished shutting down, which may be after an
            // asynchronous match stop.
            Action destroyUnetManager = delegate ()
            {
                HierarchyHelper.Destroy(unityNetworkManager.gameObject);
                unityNetworkManager = null;

                UnetManager.Shutdown();
            };

            // Behaviours are destroyed before the match is stopped, so none are left while the
            // connection is torn down.
            ShutdownPeerToPeerBehaviours();
            ShutdownMatchmaker(onShutdownComplete: destroyUnetManager);

            base.OnShutdown();
        }

        //// Members
        private IPeerToPeerClientConnection clientConnection;
        private IPeerToPeerServerConnection serverConnection;

        private UnetMatchmaker unityMatchmaker;
        private ClientController clientController;
        private ServerController serverController;
        private BaseSpawnController spawnController;

        private PeerToPeerMessageStatsHandler internalIncomingMessageStats = null;
        private PeerToPeerMessageStatsHandler internalOutgoingMessageStats = null;

        private MonotonicTimeSynchronisation monotonicTimeSynchronisation = null;

        private UnetManager unityNetworkManager;
        private List<SceneManager.IScene> scenesLoaded;

        private IPeerToPeerMatch matchInProgress = null;

        private HashSet<GameObject> unregisteredClientPrefabs = new HashSet<GameObject>();
        /// <summary>
        /// Created on first use and recreated after HandleMatchmakerDestruction has disposed it.
        /// </summary>
        private IPeerToPeerMatchmaker matchmaker
        {
            get
            {
                if (unityMatchmaker == null)
                {
                    unityMatchmaker = UnetMatchmaker.Create(Initialiser, unityNetworkManager);
                }

                return unityMatchmaker;
            }
        }
    }
}
