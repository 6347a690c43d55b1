namespace Lanvivia.Networking.PeerToPeer.Unet
{
	using UnityEngine.Networking;

	/// <summary>
	/// A connection's UNET id, compared by value. The server has no connection of its own, so it
	/// takes id 0, the id of the host's own client.
	/// </summary>
	public class UnetConnectionId : IPeerToPeerConnectionId
	{
		public static readonly UnetConnectionId serverId = new UnetConnectionId(0);

		public UnetConnectionId(int connectionId)
		{
			this.connectionId = connectionId;
		}

		public UnetConnectionId(NetworkConnection connection)
			: this(connection.connectionId)
		{
		}

		public UnetConnectionId(IPeerToPeerDeserialiser deserialiser)
		{
			this.connectionId = deserialiser.Deserialise<int>();
		}

		public int connectionId { get; private set; }

		public bool isServer
		{
			get { return this.connectionId == serverId.connectionId; }
		}

		public void Serialise(IPeerToPeerSerialiser serialiser)
		{
			serialiser.Serialise(this.connectionId);
		}

		public override bool Equals(object other)
		{
			var otherId = other as UnetConnectionId;
			return otherId != null && otherId.connectionId == this.connectionId;
		}

		public override int GetHashCode()
		{
			return this.connectionId;
		}

		public override string ToString()
		{
			return this.connectionId.ToString();
		}
	}
}
