/*
 * Identifies a player by its connection id together with its player controller id. Equals requires
 * both ids to match, and ToString prints them as connection/controller, for example 3/0.
 */
namespace Lanvivia.Networking.PeerToPeer.Unet
{
	using UnityEngine.Networking;

	/// <summary>
	/// A machine: one player of one connection, compared by both ids.
	/// </summary>
	public class UnetPlayerId : IPeerToPeerMachineId
	{
		public UnetPlayerId(NetworkConnection connection, short playerControllerId)
		{
			this.connectionId = connection.connectionId;
			this.playerControllerId = playerControllerId;
		}

		public int connectionId { get; private set; }

		public short playerControllerId { get; private set; }

		public override bool Equals(object other)
		{
			var otherId = other as UnetPlayerId;
			return otherId != null && otherId.connectionId == this.connectionId && otherId.playerControllerId == this.playerControllerId;
		}

		public override int GetHashCode()
		{
			// Shifts the connection id into the high bits, so connection 1 with controller 0
			// hashes to 65536, while connection 0 with controller 1 hashes to 1.
			return (this.connectionId << 16) ^ this.playerControllerId;
		}

		public override string ToString()
		{
			return this.connectionId + "/" + this.playerControllerId;
		}
	}
}
