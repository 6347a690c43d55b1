// A stand-in for the engine's NetworkWriter, not the engine: it writes values into a growing byte
// buffer that NetworkReader reads back. The encoding is the stand-in's own:
// - bool as one byte (1 or 0); byte and sbyte as one byte; char, short and ushort as two bytes;
//   float as four bytes and double as eight, all little-endian (floats by their IEEE 754 bits);
// - packed unsigned integers (WritePackedUInt32/64): seven bits a byte, the lowest seven first, with
//   the top bit of each byte set when another byte follows. 0 to 127 take one byte, 128 to 16383 two,
//   and so on: a uint takes at most five bytes and a ulong at most ten;
// - a string as the packed count of its UTF-8 bytes and then those bytes; null is written as the
//   empty string, so it reads back as "". A string that is not valid UTF-16 (a lone surrogate)
//   throws rather than change;
// - WriteBytesAndSize as a packed count and then the bytes (a null array as count 0, read back as an
//   empty array); Write(byte[], int) as the bare bytes with no count;
// - Vector2/3/4, Quaternion, Color, Matrix4x4 and Plane as their float fields in declaration order
//   (Matrix4x4 row by row, m00 to m33; Plane as normal x, y, z, then distance); Color32 as r, g, b,
//   a bytes; Ray as origin then direction; Rect as x, y, width, height;
// - NetworkHash128 as its sixteen bytes i0 to i15; NetworkInstanceId and NetworkSceneId as their
//   packed Value;
// - GameObject, Transform and NetworkIdentity as the packed instance id of that object (ids start
//   at 1), or 0 for null or a destroyed object. The reader finds the object among this process's
//   live objects, so a reference only means something inside one process.
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        // Throws on a string that cannot be encoded instead of replacing characters.
        internal static readonly UTF8Encoding StrictUtf8 = new UTF8Encoding(false, true);

        private byte[] buffer = new byte[64];
        private int length;

        public NetworkWriter()
        {
        }

        /// <summary>
        /// A copy of the bytes written so far.
        /// </summary>
        public byte[] ToArray()
        {
            var result = new byte[length];
            Array.Copy(buffer, result, length);
            return result;
        }

        // Makes room for count more bytes and returns where they start. Callers index the buffer
        // only after this returns, since it may replace the buffer with a larger one.
        private int Reserve(int count)
        {
            if (length + count > buffer.Length)
            {
                Array.Resize(ref buffer, Math.Max(buffer.Length * 2, length + count));
            }
            int start = length;
            length += count;
            return start;
        }

        public void Write(bool value)
        {
            Write(value ? (byte)1 : (byte)0);
        }

        public void Write(byte value)
        {
            int start = Reserve(1);
            buffer[start] = value;
        }

        public void Write(sbyte value)
        {
            Write((byte)value);
        }

        public void Write(char value)
        {
            Write((ushort)value);
        }

        public void Write(short value)
        {
            int start = Reserve(2);
            BinaryPrimitives.WriteInt16LittleEndian(buffer.AsSpan(start), value);
        }

        public void Write(ushort value)
        {
            int start = Reserve(2);
            BinaryPrimitives.WriteUInt16LittleEndian(buffer.AsSpan(start), value);
        }

        public void Write(float value)
        {
            int start = Reserve(4);
            BinaryPrimitives.WriteSingleLittleEndian(buffer.AsSpan(start), value);
        }

        public void Write(double value)
        {
            int start = Reserve(8);
            BinaryPrimitives.WriteDoubleLittleEndian(buffer.AsSpan(start), value);
        }

        public void WritePackedUInt32(uint value)
        {
            WritePackedUInt64(value);
        }

        public void WritePackedUInt64(ulong value)
        {
            while (value >= 0x80)
            {
                Write((byte)(value | 0x80));
                value >>= 7;
            }
            Write((byte)value);
        }

        /// <summary>
        /// Null is written as the empty string.
        /// </summary>
        public void Write(string value)
        {
            byte[] bytes = StrictUtf8.GetBytes(value ?? string.Empty);
            WritePackedUInt32((uint)bytes.Length);
            Write(bytes, bytes.Length);
        }

        /// <summary>
        /// The packed count and then the first count bytes; a null buffer is written as count 0.
        /// </summary>
        public void WriteBytesAndSize(byte[] buffer, int count)
        {
            if (buffer == null)
            {
                WritePackedUInt32(0u);
                return;
            }
            CheckCount(buffer, count);
            WritePackedUInt32((uint)count);
            Write(buffer, count);
        }

        /// <summary>
        /// The first count bytes of the buffer and no count.
        /// </summary>
        public void Write(byte[] buffer, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }
            CheckCount(buffer, count);
            int start = Reserve(count);
            Array.Copy(buffer, 0, this.buffer, start, count);
        }

        private static void CheckCount(byte[] buffer, int count)
        {
            if (count < 0 || count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(count), count, "The count must be from 0 to the buffer's length, " + buffer.Length);
            }
        }

        public void Write(Vector2 value)
        {
            Write(value.x);
            Write(value.y);
        }

        public void Write(Vector3 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
        }

        public void Write(Vector4 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
            Write(value.w);
        }

        public void Write(Quaternion value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
            Write(value.w);
        }

        public void Write(Color value)
        {
            Write(value.r);
            Write(value.g);
            Write(value.b);
            Write(value.a);
        }

        public void Write(Color32 value)
        {
            Write(value.r);
            Write(value.g);
            Write(value.b);
            Write(value.a);
        }

        public void Write(Matrix4x4 value)
        {
            Write(value.m00);
            Write(value.m01);
            Write(value.m02);
            Write(value.m03);
            Write(value.m10);
            Write(value.m11);
            Write(value.m12);
            Write(value.m13);
            Write(value.m20);
            Write(value.m21);
            Write(value.m22);
            Write(value.m23);
            Write(value.m30);
            Write(value.m31);
            Write(value.m32);
            Write(value.m33);
        }

        public void Write(Plane value)
        {
            Write(value.normal);
            Write(value.distance);
        }

        public void Write(Ray value)
        {
            Write(value.origin);
            Write(value.direction);
        }

        public void Write(Rect value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.width);
            Write(value.height);
        }

        public void Write(NetworkHash128 value)
        {
            Write(value.i0);
            Write(value.i1);
            Write(value.i2);
            Write(value.i3);
            Write(value.i4);
            Write(value.i5);
            Write(value.i6);
            Write(value.i7);
            Write(value.i8);
            Write(value.i9);
            Write(value.i10);
            Write(value.i11);
            Write(value.i12);
            Write(value.i13);
            Write(value.i14);
            Write(value.i15);
        }

        public void Write(NetworkInstanceId value)
        {
            WritePackedUInt32(value.Value);
        }

        public void Write(NetworkSceneId value)
        {
            WritePackedUInt32(value.Value);
        }

        public void Write(GameObject value)
        {
            WriteReference(value);
        }

        public void Write(Transform value)
        {
            WriteReference(value);
        }

        public void Write(NetworkIdentity value)
        {
            WriteReference(value);
        }

        // Instance ids start at 1, so 0 is free to mean null (or destroyed, which == null).
        private void WriteReference(Object value)
        {
            WritePackedUInt32(value == null ? 0u : (uint)value.GetInstanceID());
        }
    }
}
