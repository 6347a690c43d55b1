/*
 * Extends Unity's NetworkManager and turns its client and server callbacks into notifications sent
 * through the NotificationManager. It creates and disposes the client and server connection
 * objects as Unity starts and stops them. It keeps a table of prefabs by asset id for custom spawn
 * and unspawn handlers, and registers the Unet id types with PeerToPeerHelper. Setup must run
 * before any networking starts, because every callback uses the initialiser, notifier or message
 * handler it stores. Most callbacks build their notification first, then call the base method,
 * then trigger.
 */
namespace Lanvivia.Networking.PeerToPeer.Unet
{
	using System;
	using Lanvivia.Collections.Generic;
	using Lanvivia.Hierarchy;
	using Lanvivia.Helper;
	using Lanvivia.NotificationManagement;
	using Lanvivia.Networking.PeerToPeer.Client;
	using Lanvivia.Networking.PeerToPeer.Server;
	using UnityEngine;
	using UnityEngine.Networking;
	using UnityEngine.Networking.Match;

	public class UnetManager : NetworkManager, INotifier
	{
		/// <summary>
		/// Hides the base property so that changing the player prefab also keeps spawn registration
		/// in step. The old prefab is unregistered and the new one registered. Assigning the
		/// current value does nothing, and assigning null only unregisters.
		/// </summary>
		public new GameObject playerPrefab
		{
			get
			{
				return base.playerPrefab;
			}
			set
			{
				var currentPlayerPrefab = base.playerPrefab;
				if (currentPlayerPrefab != value)
				{
					if (currentPlayerPrefab != null)
					{
						this.ClientUnregisterPrefabFromSpawning(currentPlayerPrefab);
					}

					if (value != null)
					{
						this.ClientRegisterPrefabForSpawning(value);
					}

					base.playerPrefab = value;
				}
			}
		}

		/// <summary>
		/// Raised whenever the message handler creates a message, with its type and stats.
		/// </summary>
		public event Action<Type, PeerToPeerStatsGathering> onMessageReadyToSend;

		/// <summary>
		/// Raised whenever the message handler reads a message.
		/// </summary>
		public event Action<Type, PeerToPeerStatsGathering> onMessageReceived;

		private IInitialiser initialiser;

		private INotifier notifier;

		private UnetClientConnection clientConnection;

		private UnetServerConnection serverConnection;

		private UnetMessageHandler messageHandler;

		/// <summary>
		/// Filled by ClientRegisterPrefabForSpawning and read by OnClientSpawnPrefab to find which
		/// prefab to instantiate for an asset id.
		/// </summary>
		private readonly Dictionary<NetworkHash128, GameObject> prefabsByAssetId = new Dictionary<NetworkHash128, GameObject>();


		/// <summary>
		/// Hides the base field. Setup turns the base flag off, and this field alone decides
		/// whether OnClientConnect adds a player.
		/// </summary>
		public bool autoCreatePlayer;

		/// <summary>
		/// Maps both the interface id types and the concrete Unet id types to Unet constructors.
		/// The keys are registered with serialisation too, and Shutdown unregisters the same keys.
		/// </summary>
		private static readonly IReadOnlyDictionary<Type, PeerToPeerHelper.Deserialisation.DeserialiseObjectDelegate> deserialiseObjectDelegatesByTypes = new Dictionary<Type, PeerToPeerHelper.Deserialisation.DeserialiseObjectDelegate>
		{
			{ typeof(IPeerToPeerInstanceId),	(deserialiser) => new UnetInstanceId(deserialiser) },
			{ typeof(UnetInstanceId),			(deserialiser) => new UnetInstanceId(deserialiser) },
			{ typeof(IPeerToPeerConnectionId),	(deserialiser) => new UnetConnectionId(deserialiser) },
			{ typeof(UnetConnectionId),			(deserialiser) => new UnetConnectionId(deserialiser) }
		};


		public void Setup(IInitialiser initialiser)
		{
			this.initialiser = initialiser;
			this.notifier = initialiser.GetManager<NotificationManager>();
			this.messageHandler = UnetMessageHandler.Create(initialiser);
			this.messageHandler.onMessageCreated += (messageType, stats) =>
			{
				if (this.onMessageReadyToSend != null)
				{
					this.onMessageReadyToSend(messageType, stats);
				}
			};
			this.messageHandler.onMessageRead += (messageType, stats) =>
			{
				if (this.onMessageReceived != null)
				{
					this.onMessageReceived(messageType, stats);
				}
			};

			base.autoCreatePlayer = false;
			// The disconnect timeout is five seconds.
			this.connectionConfig.DisconnectTimeout = 5000;
			LogFilter.currentLogLevel = (int)LogFilter.FilterLevel.Debug;
			
			PeerToPeerHelper.Deserialisation.Register(UnetManager.deserialiseObjectDelegatesByTypes);
			PeerToPeerHelper.Serialisation.Register(UnetManager.deserialiseObjectDelegatesByTypes.Keys);
		}

		/// <summary>
		/// Static, and tears down global Unity networking state: every client, the manager and the
		/// transport, after removing the type registrations made in Setup.
		/// </summary>
		public static void Shutdown()
		{
			PeerToPeerHelper.Deserialisation.Unregister(UnetManager.deserialiseObjectDelegatesByTypes.Keys);
			PeerToPeerHelper.Serialisation.Unregister(UnetManager.deserialiseObjectDelegatesByTypes.Keys);
			NetworkClient.ShutdownAll();
			NetworkManager.Shutdown();
			NetworkTransport.Shutdown();
		}

		public void Trigger(INotification notification)
		{
			this.notifier.Trigger(notification);
		}

		#region Client methods
		public override void OnStartClient(NetworkClient unityClient)
		{
			// The connection is created before the base call but only stored afterwards.
			UnetClientConnection newClientConnection = UnetClientConnection.Create(this.initialiser, this, unityClient, this.messageHandler);
			base.OnStartClient(unityClient);
			this.clientConnection = newClientConnection;
		}

		public override void OnStopClient()
		{
			base.OnStopClient();

			// A client stopped while still connected is heard as disconnected, as when the server
			// drops it; one the server dropped has been heard already.
			if (this.client.isConnected)
			{
				this.Trigger(new ClientDisconnectedFromServerNotification(new UnetConnectionId(this.client.connection)));
			}

			// Disposes the client connection and sets the field back to null.
			DisposableHelper.DisposeAndMakeDefault(ref this.clientConnection);
		}

		public override void OnClientConnect(NetworkConnection unityConnection)
		{
			UnetConnectionId connectionId = new UnetConnectionId(unityConnection);

			// The false flag marks this as the client-side report; OnServerConnect builds the same
			// notification with true.
			INotification newNotification = new ClientConnectedToServerNotification(false, connectionId, this.clientConnection);
			const short AutoCreatePlayerMessageControllerId = 0;

			base.OnClientConnect(unityConnection);
			// The id is stored on the client connection before the notification fires, so
			// listeners see a connection that already knows its id.
			this.clientConnection.unityConnectionId = connectionId;

			this.Trigger(newNotification);

			if (this.autoCreatePlayer)
			{
				// Controller id 0 is used for the automatically added player.
				ClientScene.AddPlayer(unityConnection, AutoCreatePlayerMessageControllerId);
			}
		}

		public override void OnClientDisconnect(NetworkConnection unityConnection)
		{
			UnetConnectionId connectionId = new UnetConnectionId(unityConnection);

			INotification notification = new ClientDisconnectedFromServerNotification(connectionId);

			base.OnClientDisconnect(unityConnection);

			this.Trigger(notification);
		}

		public override void OnClientError(NetworkConnection unityConnection, int errorCode)
		{
			IPeerToPeerConnectionId connectionId = new UnetConnectionId(unityConnection);

			INotification notification = new ClientErrorNotification(connectionId, errorCode);

			base.OnClientError(unityConnection, errorCode);

			this.Trigger(notification);
		}

		public override void OnClientNotReady(NetworkConnection unityConnection)
		{
			IPeerToPeerConnectionId connectionId = new UnetConnectionId(unityConnection);

			INotification notification = new ClientNotReadyNotification(connectionId);

			base.OnClientNotReady(unityConnection);

			this.Trigger(notification);
		}

		public override void OnClientSceneChanged(NetworkConnection unityConnection)
		{
			INotification notification = new ClientSceneChangedNotification();

			base.OnClientSceneChanged(unityConnection);

			this.Trigger(notification);
		}
		#endregion

		#region Server methods
		public override void OnServerReady(NetworkConnection unityConnection)
		{
			IPeerToPeerConnectionId connectionId = new UnetConnectionId(unityConnection);

			INotification notification = new ServerHasNewClientReadyNotification(connectionId);

			base.OnServerReady(unityConnection);

			this.Trigger(notification);
		}

		public override void OnStartServer()
		{
			UnetServerConnection serverConnection = UnetServerConnection.Create(this.initialiser, this, this.messageHandler);
			INotification notification = new ServerStartedNotification(serverConnection);

			base.OnStartServer();

			// The server connection is stored before the notification fires, so OnServerConnect
			// and other handlers can reach it.
			this.serverConnection = serverConnection;

			this.Trigger(notification);
		}

		/// <summary>
		/// The notification fires before the server connection is disposed.
		/// </summary>
		public override void OnStopServer()
		{
			INotification notification = new ServerStoppedNotification();
			base.OnStopServer();
			this.Trigger(notification);

			DisposableHelper.DisposeAndMakeDefault(ref this.serverConnection);
			
		}

		public override void OnServerConnect(NetworkConnection unityConnection)
		{
			IPeerToPeerConnectionId connectionId = new UnetConnectionId(unityConnection);

			// Only the host's own client is handed its connection; a remote client's is not here.
			IPeerToPeerClientConnection ownConnection = connectionId.Equals(UnetConnectionId.serverId) ? this.clientConnection : null;
			INotification newNotification = new ClientConnectedToServerNotification(true, connectionId, ownConnection);

			base.OnServerConnect(unityConnection);

			// The connection is registered before listeners hear about it, so a listener can send
			// to it straight away.
			this.serverConnection.RegisterConnection(unityConnection);

			this.Trigger(newNotification);
		}

		public override void OnServerDisconnect(NetworkConnection unityConnection)
		{
			IPeerToPeerConnectionId connectionId = new UnetConnectionId(unityConnection);

			INotification notification = new ClientDisconnectedFromServerNotification(connectionId);

			base.OnServerDisconnect(unityConnection);
			// Listeners run while the connection is still registered, and it is removed only
			// afterwards.
			this.Trigger(notification);
			this.serverConnection.UnregisterConnection(unityConnection);
		}

		public override void OnServerError(NetworkConnection unityConnection, int errorCode)
		{
			base.OnServerError(unityConnection, errorCode);
		}

		/// <summary>
		/// The base method is not called. The player is recorded on the server connection and
		/// handed to listeners together with the current player prefab.
		/// </summary>
		public override void OnServerAddPlayer(NetworkConnection unityConnection, short playerControllerId)
		{
			IPeerToPeerMachineId machineId = new UnetPlayerId(unityConnection, playerControllerId);
			IPeerToPeerConnectionId connectionId = new UnetConnectionId(unityConnection);

			INotification notification = new ServerAddMachineNotification(connectionId, this.playerPrefab, machineId);

			this.serverConnection.RegisterPlayer(machineId, unityConnection);

			this.Trigger(notification);
		}

		public override void OnServerAddPlayer(NetworkConnection unityConnection, short playerControllerId, NetworkReader extraMessageReader)
		{
			throw new NotImplementedException("Not sure we should ever be calling this.");
		}

		public override void OnServerRemovePlayer(NetworkConnection unityConnection, PlayerController playerController)
		{
			short machineControllerId = playerController.playerControllerId;
			IPeerToPeerMachineId machineId = new UnetPlayerId(unityConnection, machineControllerId);

			INotification notification = new ServerRemoveMachineNotification(machineId);

			base.OnServerRemovePlayer(unityConnection, playerController);
			// As with disconnects, listeners run before the player is unregistered.
			this.Trigger(notification);
			this.serverConnection.UnregisterPlayer(machineId);
		}

		public override void OnServerSceneChanged(string sceneName)
		{
			INotification notification = new ServerSceneChangedNotification();

			base.OnServerSceneChanged(sceneName);

			this.Trigger(notification);
		}
		#endregion


		public override void OnMatchList(bool success, string extendedInfo, System.Collections.Generic.List<MatchInfoSnapshot> matchList)
		{
			base.OnMatchList(success, extendedInfo, matchList);
		}

		public override void OnSetMatchAttributes(bool success, string extendedInfo)
		{
			base.OnSetMatchAttributes(success, extendedInfo);
		}

		public override void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
		{
			base.OnMatchJoined(success, extendedInfo, matchInfo);
		}

		public override void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
		{
			base.OnMatchCreate(success, extendedInfo, matchInfo);
		}

		public override void OnDestroyMatch(bool success, string extendedInfo)
		{
			base.OnDestroyMatch(success, extendedInfo);
		}

		public override void OnStartHost()
		{
			base.OnStartHost();
		}

		public override void OnStopHost()
		{
			base.OnStopHost();
		}


		#region Prefabs
		/// <summary>
		/// The custom spawn handler passed to ClientScene.RegisterPrefab. An asset id with no entry
		/// in the table throws KeyNotFoundException. The spawned object is expected to carry a
		/// UnetIdentity, which is set up before the peer behaviours and before listeners are told
		/// of the new object.
		/// </summary>
		private GameObject OnClientSpawnPrefab(Vector3 position, NetworkHash128 assetId)
		{
			GameObject prefab = this.prefabsByAssetId[assetId];

			GameObject newGameObject = HierarchyHelper.Instantiate(this.initialiser, prefab);

			var newGameObjectUnetIdentity = newGameObject.GetComponent<UnetIdentity>();
			var notification = new ClientHasSpawnedGameObjectNotification(newGameObject);
			newGameObjectUnetIdentity.Setup(this.initialiser);
			BasePeerToPeerBehaviour.SetupBehaviours(this.initialiser, true, false, newGameObject);

			this.Trigger(notification);

			return newGameObject;
		}

		/// <summary>
		/// Listeners are notified while the object still exists, and it is destroyed afterwards.
		/// </summary>
		private void OnClientUnspawnGameObject(GameObject gameObjectToUnspawn)
		{
			INotification notification = new ClientHasUnspawnedGameObjectNotification(gameObjectToUnspawn);

			this.Trigger(notification);

			HierarchyHelper.Destroy(gameObjectToUnspawn);
		}

		/// <summary>
		/// The prefab must carry a NetworkIdentity. A second prefab with an asset id that is
		/// already present is ignored and is not registered with ClientScene.
		/// </summary>
		public void ClientRegisterPrefabForSpawning(GameObject prefab)
		{
			NetworkIdentity attachedIdentity = prefab.GetComponent<NetworkIdentity>();
			NetworkHash128 assetId = attachedIdentity.assetId;
			if (!this.prefabsByAssetId.ContainsKey(assetId))
			{
				this.prefabsByAssetId.Add(assetId, prefab);

				ClientScene.RegisterPrefab(prefab, OnClientSpawnPrefab, OnClientUnspawnGameObject);
			}
		}

		/// <summary>
		/// Unregisters from ClientScene and removes the entry, even if the prefab was never
		/// registered through this method.
		/// </summary>
		public void ClientUnregisterPrefabFromSpawning(GameObject prefab)
		{
			NetworkIdentity attachedIdentity = prefab.GetComponent<NetworkIdentity>();
			NetworkHash128 assetId = attachedIdentity.assetId;

			ClientScene.UnregisterPrefab(prefab);

			this.prefabsByAssetId.Remove(assetId);
		}

		public void ClientResetPrefabSpawning()
		{
			// Going through the property unregisters the player prefab and removes its entry
			// first; the loop then handles the rest.
			this.playerPrefab = null;

			IEnumerable<GameObject> prefabs = this.prefabsByAssetId.Values;
			foreach (GameObject prefab in prefabs)
			{
				ClientScene.UnregisterPrefab(prefab);
			}

			this.prefabsByAssetId.Clear();
		}
		#endregion
		
		/// <summary>
		/// Falls back to Unity's own name for the type when the message handler returns null or an
		/// empty name.
		/// </summary>
		public string GetNameForMessageType(short messageType)
		{
			string messageName = this.messageHandler.GetMessageName(messageType);
			if (string.IsNullOrEmpty(messageName))
			{
				messageName = MsgType.MsgTypeToString(messageType);
			}

			return messageName;
		}
	}
}
