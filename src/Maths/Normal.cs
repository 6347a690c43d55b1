using Lanvivia.Networking.PeerToPeer;
using UnityEngine;

namespace Lanvivia.Maths
{
	/// <summary>
	/// A direction of unit length.
	/// </summary>
	public struct Normal : IPeerToPeerSerialisation, IPeerToPeerDeserialisation
	{
		public readonly Vector3 vector;

		private Normal(Vector3 vector)
		{
			this.vector = vector;
		}

		public Normal(IPeerToPeerDeserialiser deserialiser)
		{
			vector = deserialiser.Deserialise<Vector3>();
		}

		public void Serialise(IPeerToPeerSerialiser serialiser)
		{
			serialiser.Serialise(vector);
		}

		/// <summary>
		/// The vector is taken as already unit length; it is not normalised again.
		/// </summary>
		public static Normal FromNormalisedVector(Vector3 normalisedVector)
		{
			return new Normal(normalisedVector);
		}
	}
}
