/*
 * Wraps a Unity NetworkInstanceId as a peer-to-peer instance id, with value equality and hashing
 * taken from the wrapped id, and with serialisation through the generic serialiser.
 */
namespace Lanvivia.Networking.PeerToPeer.Unet
{
	using System;
	using UnityEngine.Networking;

	// Read-only.
	public class UnetInstanceId : IPeerToPeerInstanceId
	{
		/// <summary>
		/// Rejects an empty id. The deserialising constructor below takes whatever value it reads
		/// without this check.
		/// </summary>
		public UnetInstanceId(NetworkInstanceId id)
		{
			if (id.IsEmpty())
			{
				throw new Exception("Network Instance Id not valid");
			}

			this.instanceId = id;
		}

		public UnetInstanceId(IPeerToPeerDeserialiser deserialiser)
		{
			this.instanceId = deserialiser.Deserialise<NetworkInstanceId>();
		}

		public NetworkInstanceId instanceId { get; private set; }

		public void Serialise(IPeerToPeerSerialiser serialiser)
		{
			serialiser.Serialise<NetworkInstanceId>(this.instanceId);
		}

		/// <summary>
		/// Only another UnetInstanceId can be equal. Any other object, including null, gives false.
		/// </summary>
		public override bool Equals(object other)
		{
			var unetInstanceId = other as UnetInstanceId;
			if (unetInstanceId == null)
			{
				return false;
			}

			NetworkInstanceId otherInstanceId = unetInstanceId.instanceId;
			return this.instanceId.Equals(otherInstanceId);
		}

		public override int GetHashCode()
		{
			return this.instanceId.GetHashCode();
		}

		public override string ToString()
		{
			return this.instanceId.Value.ToString();
		}
	}
}
