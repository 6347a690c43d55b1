using System;
using Lanvivia.Networking.PeerToPeer;

namespace Lanvivia.Maths
{
	/// <summary>
	/// A signed fixed-point number in 32 bits, with TFraction's value as the number of fraction
	/// bits: 8 fraction bits hold values to 1/256 up to about ±2^23. Values are rounded to the
	/// nearest step and must fit the range.
	/// </summary>
	public struct FixedPoint32<TFraction> : IPeerToPeerSerialisation where TFraction : struct, ILiteralInteger
	{
		private readonly int rawValue;

		private static double Scale
		{
			get { return 1 << default(TFraction).value; }
		}

		public FixedPoint32(double value)
		{
			double scaled = Math.Round(value * Scale);
			if (scaled > int.MaxValue || scaled < int.MinValue)
			{
				throw new OverflowException("Value " + value + " does not fit a 32-bit fixed-point number with " + default(TFraction).value + " fraction bits");
			}

			rawValue = (int)scaled;
		}

		public FixedPoint32(IPeerToPeerDeserialiser deserialiser)
		{
			rawValue = deserialiser.Deserialise<int>();
		}

		public void Serialise(IPeerToPeerSerialiser serialiser)
		{
			serialiser.Serialise(rawValue);
		}

		public double ToDouble()
		{
			return rawValue / Scale;
		}
	}
}
