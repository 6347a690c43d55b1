namespace Lanvivia.Networking.PeerToPeer.Unet
{
	using UnityEngine.Networking;

	/// <summary>
	/// The UNET message that carries one peer message: who sent it, who it is for and the peer
	/// message's bytes. The UNET message id names the peer message's type and travels beside it.
	/// </summary>
	public class UnetMessage : MessageBase
	{
		public enum Recipients
		{
			ServerOnly,
			AllClients,
			SingleClient
		}

		public short messageId;

		public Recipients recipients;

		public UnetConnectionId fromConnectionId;

		/// <summary>
		/// Only a SingleClient message has a target.
		/// </summary>
		public UnetConnectionId toConnectionId;

		public byte[] payload;

		public UnetMessage()
		{
		}

		public UnetMessage(short messageId, UnetConnectionId fromConnectionId, Recipients recipients, UnetConnectionId toConnectionId, byte[] payload)
		{
			this.messageId = messageId;
			this.fromConnectionId = fromConnectionId;
			this.recipients = recipients;
			this.toConnectionId = toConnectionId;
			this.payload = payload;
		}

		public override void Serialize(NetworkWriter writer)
		{
			UnetSerialiser serialiser = new UnetSerialiser(writer);
			serialiser.Serialise(this.recipients);
			serialiser.Serialise(this.fromConnectionId);
			if (this.recipients == Recipients.SingleClient)
			{
				serialiser.Serialise(this.toConnectionId);
			}
			serialiser.SerialiseBytesWithCount(this.payload);
		}

		public override void Deserialize(NetworkReader reader)
		{
			UnetDeserialiser deserialiser = new UnetDeserialiser(reader);
			deserialiser.Deserialise(out this.recipients);
			deserialiser.Deserialise(out this.fromConnectionId);
			if (this.recipients == Recipients.SingleClient)
			{
				deserialiser.Deserialise(out this.toConnectionId);
			}
			this.payload = deserialiser.DeserialiseBytesWithCount();
		}

		public static UnetMessage CreateMessage(NetworkMessage networkMessage)
		{
			UnetMessage unetMessage = networkMessage.ReadMessage<UnetMessage>();
			unetMessage.messageId = networkMessage.msgType;

			return unetMessage;
		}
	}
}
