/*
 * Wraps a Unity NetworkClient as a peer-to-peer client connection. Outgoing messages are built by
 * the shared UnetMessageHandler and sent on a channel chosen from the socket kind. Incoming Unity
 * messages come in through HandleUnityMessage, are filtered by recipient and channel, and are
 * raised as peer messages through Trigger. Create makes the ScriptableObject instance and calls
 * Setup, which registers this object's client message handlers. Dispose unregisters those handlers
 * and clears the manager's prefab spawning. The connection id is set from outside once the client
 * has connected; prefab registration calls are passed through to the UnetManager.
 */
namespace Lanvivia.Networking.PeerToPeer.Unet
{
	using System;
	using Lanvivia.Hierarchy;
	using Lanvivia.UnityWrapper;
	using UnityEngine;
	using UnityEngine.Networking;

	public class UnetClientConnection : BaseNotificationObject, IPeerToPeerClientConnection
	{
		private UnetManager unetManager;

		private UnetMessageHandler messageHandler;

		private NetworkClient networkClient;

		/// <summary>
		/// Holds the default value until the owner assigns it, which UnetManager.OnClientConnect
		/// does once the client has connected.
		/// </summary>
		private UnetConnectionId _unityConnectionId;

		public UnetConnectionId unityConnectionId
		{
			get
			{
				return this._unityConnectionId;
			}

			set
			{
				this._unityConnectionId = value;
			}
		}

		/// <summary>
		/// Returns the same value as unityConnectionId through the interface type, so sends and
		/// recipient checks use the id assigned on connect.
		/// </summary>
		public IPeerToPeerConnectionId connectionId
		{
			get
			{
				return this.unityConnectionId;
			}
		}

		public void RegisterPrefabForSpawning(GameObject prefab)
		{
			this.unetManager.ClientRegisterPrefabForSpawning(prefab);
		}

		public void UnregisterPrefabForSpawning(GameObject prefab)
		{
			this.unetManager.ClientUnregisterPrefabFromSpawning(prefab);
		}

		public void ResetPrefabsForSpawning()
		{
			this.unetManager.ClientResetPrefabSpawning();
		}

		/// <summary>
		/// Handlers are registered against the Unity client before the fields are stored, so this
		/// object only becomes usable through Create, which runs this before returning it.
		/// </summary>
		protected void Setup(IInitialiser initialiser, UnetManager unityNetworkManager, NetworkClient unityClient, UnetMessageHandler messageHandler)
		{
			base.Setup(initialiser);
			messageHandler.RegisterClientMessageHandlers(this, unityClient);
			this.unetManager = unityNetworkManager;
			this.messageHandler = messageHandler;
			this.networkClient = unityClient;
		}

		/// <summary>
		/// Each block runs only while its field is still set, so a second call neither unregisters
		/// handlers nor resets prefabs again. ResetPrefabsForSpawning has to run before unetManager
		/// is cleared, because it calls through that field.
		/// </summary>
		public override void Dispose()
		{
			if (this.messageHandler != null)
			{
				this.messageHandler.UnregisterClientMessageHandlers(this.networkClient);
				this.messageHandler = null;
			}

			if (this.unetManager != null)
			{
				this.ResetPrefabsForSpawning();
				this.unetManager = null;
			}

			this.networkClient = null;
			base.Dispose();
		}

		/// <summary>
		/// Messages sent to all clients are raised whatever channel they came on and whatever their
		/// target id is.
		/// </summary>
		private void HandleAllClientsMessage(UnetMessage unetMessage, UnetConnectionId messageConnectionId, int channelId)
		{
			IPeerToPeerMessage peerMessage = this.messageHandler.GetPeerToPeerMessage(unetMessage);
			this.Trigger(peerMessage);
		}

		/// <summary>
		/// The channel numbers match GetChannelIdForSocket: 1 is unreliable and 0 is reliable.
		/// Suppose this client's id is 2 and a message addressed to id 3 arrives. On channel 1 it
		/// is dropped without notice. On channel 0 it throws. Any other channel throws
		/// ArgumentException.
		/// </summary>
		private void HandleSingleClientMessage(UnetMessage unetMessage, UnetConnectionId messageConnectionId, int channelId)
		{
			IPeerToPeerMessage peerMessage = this.messageHandler.GetPeerToPeerMessage(unetMessage);
			bool isForThisClient = unetMessage.toConnectionId.Equals(this.connectionId);
			switch (channelId)
			{
				case 1:
					if (isForThisClient)
					{
						this.Trigger(peerMessage);
					}

					break;
				case 0:
					if (!isForThisClient)
					{
						throw new InvalidOperationException("Client should not have received this message (client connectionId=" + this.connectionId + ", mesage connectionId=" + unetMessage.toConnectionId);
					}

					this.Trigger(peerMessage);
					break;
				default:
					throw new ArgumentException("channelId");
			}
		}

		/// <summary>
		/// Any recipient kind other than SingleClient or AllClients, such as ServerOnly, throws.
		/// The Unity message type id is resolved by the handlers that Setup registered.
		/// </summary>
		public void HandleUnityMessage(NetworkMessage networkMessage)
		{
			UnetMessage unetMessage = UnetMessage.CreateMessage(networkMessage);
			UnetMessage.Recipients recipients = unetMessage.recipients;
			int channelId = networkMessage.channelId;
			NetworkConnection conn = networkMessage.conn;
			UnetConnectionId messageConnectionId = new UnetConnectionId(conn);
			switch (recipients)
			{
				case UnetMessage.Recipients.SingleClient:
					this.HandleSingleClientMessage(unetMessage, messageConnectionId, channelId);
					break;
				case UnetMessage.Recipients.AllClients:
					this.HandleAllClientsMessage(unetMessage, messageConnectionId, channelId);
					break;
				default:
					throw new ArgumentException("Unexpected recipients '" + recipients + "' in message recieved by client.");
			}
		}

		/// <summary>
		/// Reliable and ReliableOrdered share channel 0, and Unreliable uses channel 1. Changing
		/// these numbers also changes which branch HandleSingleClientMessage takes on receipt.
		/// </summary>
		private int GetChannelIdForSocket(PeerToPeerSocket socket)
		{
			switch (socket)
			{
				case PeerToPeerSocket.Reliable:
				case PeerToPeerSocket.ReliableOrdered:
					return 0;
				case PeerToPeerSocket.Unreliable:
					return 1;
				default:
					throw new ArgumentException("socket");
			}
		}

		public void SendToServerOnly(IPeerToPeerMessage message, PeerToPeerSocket socket)
		{
			UnetMessage clientMessage = this.messageHandler.CreateUnetMessage(message, this.unityConnectionId, UnetMessage.Recipients.ServerOnly);
			int channelId = this.GetChannelIdForSocket(socket);
			// The Unity message type sent is the id of the created message, not a fixed type.
			short msgType = clientMessage.messageId;
			this.networkClient.SendByChannel(msgType, clientMessage, channelId);
		}

		public void SendToAllClients(IPeerToPeerMessage message, PeerToPeerSocket socket)
		{
			UnetMessage clientMessage = this.messageHandler.CreateUnetMessage(message, this.unityConnectionId, UnetMessage.Recipients.AllClients);
			int channelId = this.GetChannelIdForSocket(socket);
			short msgType = clientMessage.messageId;
			this.networkClient.SendByChannel(msgType, clientMessage, channelId);
		}

		public void SendToSingleClient(IPeerToPeerMessage message, IPeerToPeerConnectionId clientConnectionId, PeerToPeerSocket socket)
		{
			// The target id is cast to UnetConnectionId, so an id from another implementation
			// throws InvalidCastException.
			UnetMessage clientMessage = this.messageHandler.CreateUnetMessage(message, this.unityConnectionId, (UnetConnectionId)clientConnectionId);
			int channelId = this.GetChannelIdForSocket(socket);
			short msgType = clientMessage.messageId;
			this.networkClient.SendByChannel(msgType, clientMessage, channelId);
		}

		public override string ToString()
		{
			return Lanvivia.Helper.TypeHelper.GetDebugString(this);
		}

		/// <summary>
		/// Unity requires ScriptableObject.CreateInstance instead of a constructor, so Setup stands
		/// in for constructor arguments.
		/// </summary>
		public static UnetClientConnection Create(IInitialiser initialiser, UnetManager unityNetworkManager, NetworkClient unityClient, UnetMessageHandler messageHandler)
		{
			var newComponent = ScriptableObject.CreateInstance<UnetClientConnection>();
			newComponent.Setup(initialiser, unityNetworkManager, unityClient, messageHandler);

			return newComponent;
		}
	}
}
