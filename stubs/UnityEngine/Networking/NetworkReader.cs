// A stand-in for the engine's NetworkReader, not the engine: it reads, from the start of a byte
// buffer, the values NetworkWriter wrote, in the encoding described at the top of NetworkWriter.cs.
// Reading past the end of the buffer throws an EndOfStreamException that says so.
using System;
using System.Buffers.Binary;
using System.IO;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        private readonly byte[] buffer;
        private int position;

        /// <summary>
        /// A reader with no bytes: every read throws.
        /// </summary>
        public NetworkReader() : this(new byte[0])
        {
        }

        /// <summary>
        /// Reads the buffer itself, not a copy.
        /// </summary>
        public NetworkReader(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }
            this.buffer = buffer;
        }

        // Moves past count bytes and returns where they start, or throws if the buffer is too short.
        private int Take(long count)
        {
            if (count > buffer.Length - position)
            {
                throw new EndOfStreamException("Read past the end of the buffer: " + count + " byte(s) wanted at position " + position + " of a buffer of " + buffer.Length + " byte(s)");
            }
            int start = position;
            position += (int)count;
            return start;
        }

        public bool ReadBoolean()
        {
            return ReadByte() != 0;
        }

        public byte ReadByte()
        {
            return buffer[Take(1)];
        }

        public sbyte ReadSByte()
        {
            return (sbyte)ReadByte();
        }

        public char ReadChar()
        {
            return (char)ReadUInt16();
        }

        public short ReadInt16()
        {
            return BinaryPrimitives.ReadInt16LittleEndian(buffer.AsSpan(Take(2)));
        }

        public ushort ReadUInt16()
        {
            return BinaryPrimitives.ReadUInt16LittleEndian(buffer.AsSpan(Take(2)));
        }

        public float ReadSingle()
        {
            return BinaryPrimitives.ReadSingleLittleEndian(buffer.AsSpan(Take(4)));
        }

        public double ReadDouble()
        {
            return BinaryPrimitives.ReadDoubleLittleEndian(buffer.AsSpan(Take(8)));
        }

        public uint ReadPackedUInt32()
        {
            ulong value = ReadPackedUInt64();
            if (value > uint.MaxValue)
            {
                throw new InvalidDataException("A packed value of " + value + " is too large for a uint");
            }
            return (uint)value;
        }

        public ulong ReadPackedUInt64()
        {
            ulong result = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte current = ReadByte();
                ulong bits = (ulong)(current & 0x7F);
                if (shift == 63 && (bits > 1 || (current & 0x80) != 0))
                {
                    throw new InvalidDataException("A packed value is longer than 64 bits");
                }
                result |= bits << shift;
                if ((current & 0x80) == 0)
                {
                    return result;
                }
            }
        }

        /// <summary>
        /// An empty or null string written comes back as "".
        /// </summary>
        public string ReadString()
        {
            uint count = ReadPackedUInt32();
            int start = Take(count);
            return NetworkWriter.StrictUtf8.GetString(buffer, start, (int)count);
        }

        /// <summary>
        /// The bytes after a packed count; a null array written comes back empty.
        /// </summary>
        public byte[] ReadBytesAndSize()
        {
            return ReadBytes(ReadPackedUInt32());
        }

        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count), count, "The count must not be negative");
            }
            return ReadBytes((uint)count);
        }

        private byte[] ReadBytes(uint count)
        {
            int start = Take(count);
            var result = new byte[count];
            Array.Copy(buffer, start, result, 0, count);
            return result;
        }

        public Vector2 ReadVector2()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            return new Vector2(x, y);
        }

        public Vector3 ReadVector3()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            return new Vector3(x, y, z);
        }

        public Vector4 ReadVector4()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            float w = ReadSingle();
            return new Vector4(x, y, z, w);
        }

        public Quaternion ReadQuaternion()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            float w = ReadSingle();
            return new Quaternion(x, y, z, w);
        }

        public Color ReadColor()
        {
            float r = ReadSingle();
            float g = ReadSingle();
            float b = ReadSingle();
            float a = ReadSingle();
            return new Color(r, g, b, a);
        }

        public Color32 ReadColor32()
        {
            byte r = ReadByte();
            byte g = ReadByte();
            byte b = ReadByte();
            byte a = ReadByte();
            return new Color32(r, g, b, a);
        }

        public Matrix4x4 ReadMatrix4x4()
        {
            var value = new Matrix4x4();
            value.m00 = ReadSingle();
            value.m01 = ReadSingle();
            value.m02 = ReadSingle();
            value.m03 = ReadSingle();
            value.m10 = ReadSingle();
            value.m11 = ReadSingle();
            value.m12 = ReadSingle();
            value.m13 = ReadSingle();
            value.m20 = ReadSingle();
            value.m21 = ReadSingle();
            value.m22 = ReadSingle();
            value.m23 = ReadSingle();
            value.m30 = ReadSingle();
            value.m31 = ReadSingle();
            value.m32 = ReadSingle();
            value.m33 = ReadSingle();
            return value;
        }

        public Plane ReadPlane()
        {
            Vector3 normal = ReadVector3();
            float distance = ReadSingle();
            return new Plane(normal, distance);
        }

        /// <summary>
        /// The stand-in's Ray scales its direction to unit length again, which can move a component
        /// by a rounding step; the result is equal under Vector3's ==.
        /// </summary>
        public Ray ReadRay()
        {
            Vector3 origin = ReadVector3();
            Vector3 direction = ReadVector3();
            return new Ray(origin, direction);
        }

        public Rect ReadRect()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float width = ReadSingle();
            float height = ReadSingle();
            return new Rect(x, y, width, height);
        }

        public NetworkHash128 ReadNetworkHash128()
        {
            var value = new NetworkHash128();
            value.i0 = ReadByte();
            value.i1 = ReadByte();
            value.i2 = ReadByte();
            value.i3 = ReadByte();
            value.i4 = ReadByte();
            value.i5 = ReadByte();
            value.i6 = ReadByte();
            value.i7 = ReadByte();
            value.i8 = ReadByte();
            value.i9 = ReadByte();
            value.i10 = ReadByte();
            value.i11 = ReadByte();
            value.i12 = ReadByte();
            value.i13 = ReadByte();
            value.i14 = ReadByte();
            value.i15 = ReadByte();
            return value;
        }

        public NetworkInstanceId ReadNetworkId()
        {
            return new NetworkInstanceId(ReadPackedUInt32());
        }

        public NetworkSceneId ReadSceneId()
        {
            return new NetworkSceneId(ReadPackedUInt32());
        }

        /// <summary>
        /// Null when null was written, or when no live object has the id any more (it was
        /// destroyed, or it is an asset rather than an object in a scene).
        /// </summary>
        public GameObject ReadGameObject()
        {
            return ReadReference() as GameObject;
        }

        public Transform ReadTransform()
        {
            return ReadReference() as Transform;
        }

        public NetworkIdentity ReadNetworkIdentity()
        {
            return ReadReference() as NetworkIdentity;
        }

        private Object ReadReference()
        {
            uint instanceId = ReadPackedUInt32();
            return instanceId == 0u ? null : Host.FindLiveObject((int)instanceId);
        }
    }
}
