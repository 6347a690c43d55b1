namespace Lanvivia.Networking.PeerToPeer.Unet
{
	using System;
	using Lanvivia.Helper;
	using Lanvivia.Hierarchy;
	using Lanvivia.UnityWrapper;
	using UnityEngine.Networking;

	/// <summary>
	/// Gives each peer message type its own UNET message id, above the engine's own ids. The id
	/// follows the type's place among the concrete message types, so every peer running the same
	/// build uses the same ids. It registers the handlers for every id, and turns peer messages
	/// into UNET messages and back through the serialisers, telling each message's type and
	/// payload size as it does.
	/// </summary>
	public class UnetMessageHandler : BaseNotificationObject
	{
		private TypeImplementationHandler messageTypes;

		public event Action<Type, PeerToPeerStatsGathering> onMessageCreated;

		public event Action<Type, PeerToPeerStatsGathering> onMessageRead;

		protected override void Setup(IInitialiser initialiser)
		{
			base.Setup(initialiser);

			this.messageTypes = TypeHelper.AcquireConcreteClassHandler<IPeerToPeerMessage>();
		}

		private short GetMessageId(Type messageType)
		{
			return (short)(MsgType.Highest + 1 + this.messageTypes.GetId(messageType));
		}

		/// <summary>
		/// Null for an id that names no peer message type.
		/// </summary>
		public string GetMessageName(short messageId)
		{
			foreach (Type messageType in this.messageTypes.allTypes)
			{
				if (GetMessageId(messageType) == messageId)
				{
					return messageType.Name;
				}
			}

			return null;
		}

		public UnetMessage CreateUnetMessage(IPeerToPeerMessage message, UnetConnectionId fromConnectionId, UnetMessage.Recipients recipients)
		{
			return CreateUnetMessage(message, fromConnectionId, recipients, null);
		}

		public UnetMessage CreateUnetMessage(IPeerToPeerMessage message, UnetConnectionId fromConnectionId, UnetConnectionId toConnectionId)
		{
			return CreateUnetMessage(message, fromConnectionId, UnetMessage.Recipients.SingleClient, toConnectionId);
		}

		private UnetMessage CreateUnetMessage(IPeerToPeerMessage message, UnetConnectionId fromConnectionId, UnetMessage.Recipients recipients, UnetConnectionId toConnectionId)
		{
			UnetSerialiser serialiser = new UnetSerialiser();
			serialiser.SerialiseInterface(message);

			short messageId = GetMessageId(message.GetType());
			byte[] payload = serialiser.GetBytes();
			if (onMessageCreated != null)
			{
				onMessageCreated(message.GetType(), new PeerToPeerStatsGathering(payload.Length));
			}

			return new UnetMessage(messageId, fromConnectionId, recipients, toConnectionId, payload);
		}

		/// <summary>
		/// The payload names the message's type; the message is built by its deserialising
		/// constructor.
		/// </summary>
		public IPeerToPeerMessage GetPeerToPeerMessage(UnetMessage unetMessage)
		{
			UnetDeserialiser deserialiser = new UnetDeserialiser(unetMessage.payload);

			var message = (IPeerToPeerMessage)deserialiser.DeserialiseObjectOfType(typeof(IPeerToPeerMessage));
			if (onMessageRead != null)
			{
				onMessageRead(message.GetType(), new PeerToPeerStatsGathering(unetMessage.payload.Length));
			}

			return message;
		}

		public void RegisterClientMessageHandlers(UnetClientConnection connection, NetworkClient client)
		{
			foreach (Type messageType in this.messageTypes.allTypes)
			{
				client.RegisterHandler(GetMessageId(messageType), connection.HandleUnityMessage);
			}
		}

		public void UnregisterClientMessageHandlers(NetworkClient client)
		{
			foreach (Type messageType in this.messageTypes.allTypes)
			{
				client.UnregisterHandler(GetMessageId(messageType));
			}
		}

		public void RegisterServerMessageHandlers(UnetServerConnection connection)
		{
			foreach (Type messageType in this.messageTypes.allTypes)
			{
				NetworkServer.RegisterHandler(GetMessageId(messageType), connection.HandleUnityMessage);
			}
		}

		public void UnregisterServerMessageHandlers()
		{
			foreach (Type messageType in this.messageTypes.allTypes)
			{
				NetworkServer.UnregisterHandler(GetMessageId(messageType));
			}
		}

		public static UnetMessageHandler Create(IInitialiser initialiser)
		{
			return Create<UnetMessageHandler>(initialiser);
		}
	}
}
