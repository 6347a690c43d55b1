using System;
using System.Text;


namespace Lanvivia
{		
	/// <summary>
	/// BitField is and should be used as a class that can store a little amount of bits.
	/// </summary>
	[System.Serializable]
	public class BitField 
	{
		/// <summary>
		/// The array holds whole bytes, so bits past maxBits in the last byte exist but are never
		/// addressed.
		/// </summary>
		const int bitsInByte = 8;

		[SerialiseIncludeAttribute]
		byte[]				bytesArray;
		[SerialiseIncludeAttribute]
		readonly int		maxBits;

		/// <summary>
		/// Initializes a new instance of the <see cref="BitField"/> class.
		/// </summary>
		/// <param name="totalBitsAmount">This param describes the total size of the bit field in total number of bits.</param>
		public BitField(int totalBitsAmount)
		{			
			// maxBits keeps the requested count even when it is zero or negative; the array then
			// falls back to empty and every non-negative index throws.
			maxBits = totalBitsAmount;

			if (totalBitsAmount > 0)
			{
				int lastBitIndex = totalBitsAmount - 1;
				// Rounds up to whole bytes: 9 bits gives 1 + 8 / 8 = 2 bytes, 8 bits gives 1 + 7 /
				// 8 = 1.
				int arraySize = 1 + lastBitIndex / bitsInByte;
				bytesArray = new byte[arraySize];			
			}
			else
			{
				bytesArray = new byte[0];
			}
		}

		/// <summary>
		/// Creates a bit field from the specified bit mask integer.
		/// </summary>
		/// <returns>A bit field from the integer specified.</returns>
		/// <param name="value">The integer that you wish to convert to a bit field.</param>
		public static BitField FromInt(int value)
		{
			int values32bitSize = 4;
			// Always 32 bits in 4 bytes, so ToInt accepts the result; bit 31 is copied too, so
			// negative values round-trip.
			BitField newBitField = new BitField(values32bitSize * bitsInByte);

			for (int bitIndex = 0; bitIndex < newBitField.maxBits; ++bitIndex)
			{
				int bitMask = (1 << bitIndex);
				bool bitIsEnabled = (value & bitMask) != 0;
				if (bitIsEnabled)
				{
					newBitField[bitIndex] = true;
				}
			}

			return newBitField;
		}
		
		/// <summary>
		/// Clone the current instance.
		/// </summary>
		/// <returns>The clone.</returns>
		public BitField Clone()
		{
			BitField copy = new BitField(maxBits);
			// A fresh array is copied byte by byte, so changes to the clone never reach this
			// instance.
			copy.bytesArray = new byte[bytesArray.Length];

			for (int bitIndex = 0; bitIndex < bytesArray.Length; ++bitIndex)
				copy.bytesArray[bitIndex] = this.bytesArray[bitIndex];

			return copy;
		}

		/// <summary>
		/// Converts the bit field to an integer, up to 32 bits in length.
		/// </summary>
		/// <returns>The bit field as an integer.</returns>
		/// <exception cref="InvalidOperationException">If the bit field exceeds 32 bits, then this error is thrown indicating that precision will be lost if continued.</exception>
		public int ToInt()
		{
			// Up to 32 bits fit in at most 4 bytes, the width of int.
			if (maxBits > 32)
			{
				throw new System.InvalidOperationException("By doing this you will lose the precision! Int is 32bit, and your bitfield mask is: " + maxBits);
			}

			int convertedValue = 0;

			for (int position = 0; position < bytesArray.Length; ++position)
			{
				byte element = bytesArray[position];
				int byteShift = position * bitsInByte;
				// Byte p fills bits 8p to 8p+7: bytes 1 and 2 give 1 + 2 * 256 = 513. A byte at
				// position 3 with its top bit set makes the result negative.
				convertedValue |= element << byteShift;
			}

			return convertedValue;
		}
		
		/// <summary>
		/// Gets/sets the index of a boolean
		/// </summary>
		/// <value><c>true</c> if this instance [index]; otherwise, <c>false</c>.</value>
		/// <param name="bitIndex">The bit <see cref="Lanvivia.BitField"/> that you wish to set..</param>
		public bool this[int bitIndex]
		{
			get 
			{ 
				if (bitIndex < maxBits)
				{
					// Bit 10 lives in byte 10 / 8 = 1 under mask 1 << (10 % 8) = 4.
					int bytesIndex = bitIndex / bitsInByte;
					byte byteElement = bytesArray[bytesIndex];

					int remainder = bitIndex % bitsInByte;
					int bitMask = 1 << remainder;

					byte bitElement = (byte)(byteElement & bitMask);

					return (0 != bitElement);
				}
				else
				{
					throw new ArgumentOutOfRangeException("The bit [" + bitIndex + "] is out of range. Max bit: " + maxBits);
				}
			}
			set 
			{ 
				if (bitIndex < maxBits)
				{
					int bytesIndex = bitIndex / bitsInByte;
		
					byte byteElement = bytesArray[bytesIndex];

					int remainder = bitIndex % bitsInByte;
					if (value)
					{
						int bitMask = 1 << remainder;
						byteElement |= (byte)bitMask;
					}
					else
					{
						int bitMask = 1 << remainder;
		
						//Invert all bits.
						bitMask = ~bitMask;
		
						// After inversion only the target bit is zero, so the AND clears it and
						// keeps the other seven; the byte cast drops the high bits set by the
						// inversion.
						byteElement &= (byte)bitMask;
					}

					//Set the modified element
					bytesArray[bytesIndex] = byteElement;
				}
				else
				{
					throw new ArgumentOutOfRangeException("The bit [" + bitIndex + "] is out of range. Max bit: " + maxBits);
				}
			}
		}

		#region Overriden methods
		
		public static bool operator ==(BitField b1, BitField b2) 
		{
			if (ReferenceEquals(b1, null) || ReferenceEquals(b2, null))
			{
				return ReferenceEquals(b1, b2);
			}

			// Equal maxBits implies equal array lengths, so indexing b2 by b1's length stays in
			// range.
			if (b1.maxBits == b2.maxBits)
			{
				for (int i = 0; i < b1.bytesArray.Length; ++i)
				{
					if (b1.bytesArray[i] != b2.bytesArray[i])
					{
						return false;	
					}
				}
		
				return true;
			}
			else
			{
				return false;
			}
		}
		
		public static bool operator !=(BitField b1, BitField b2) 
		{
			return !(b1 == b2);
		}
		
		public override bool Equals(object obj)
		{
			bool correctType = (obj is BitField);
			return correctType && (this == (BitField)obj);
		}

		/// <summary>
		/// Serves as a hash function for a <see cref="Lanvivia.BitField"/> object.
		/// </summary>
		/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
		public override int GetHashCode()
		{
			int hashCode = maxBits;

			for (int i = 0; i < bytesArray.Length; ++i)
				hashCode = hashCode * 31 + bytesArray[i];

			return hashCode;
		}

		/// <summary>
		/// Display bits as a multiple of 8!
		/// </summary>
		/// <returns>The <see cref="System.String"/> that represents the current <see cref="Lanvivia.BitField"/>.</returns>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder(maxBits);
			// Prints the highest byte first in whole bytes, so unused bits past maxBits show as
			// zeros: a 10-bit field with bit 0 set prints 16 characters ending in 1.
			for (int i = bytesArray.Length - 1; i >= 0; --i)
			{
				string binaryString = Convert.ToString(bytesArray[i], 2).PadLeft(bitsInByte, '0');
				builder.Append(binaryString);
			}

			return builder.ToString();
		}
		#endregion Overriden methods
	}
}
