using System;
using Lanvivia.Maths;
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer
{
    /// <summary>
    /// A value packed for sending, which gives back the value within its precision.
    /// </summary>
    public interface ICompressedType<TData> : IPeerToPeerSerialisation, IPeerToPeerDeserialisation
    {
        TData Decompress();
    }

    /// <summary>
    /// A unit vector packed into 32 bits by CompressionHelper: 14 bits for x and y, each within
    /// 1/16384, and z rebuilt from unit length.
    /// </summary>
    public struct CompressedNormal : ICompressedType<Normal>
    {
        private const int bitsPerComponent = 14;

        private readonly int bits;

        private CompressedNormal(int bits)
        {
            this.bits = bits;
        }

        public CompressedNormal(IPeerToPeerDeserialiser deserialiser)
        {
            bits = deserialiser.Deserialise<int>();
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(bits);
        }

        public static CompressedNormal Create(Normal normal)
        {
            Vector3 vector = normal.vector;
            return new CompressedNormal(CompressionHelper.CompressNormalisedComponents(new[] { vector.x, vector.y, vector.z }, bitsPerComponent));
        }

        public Normal Decompress()
        {
            var components = new float[3];
            CompressionHelper.DecompressNormalisedComponents(bits, bitsPerComponent, ref components);
            return Normal.FromNormalisedVector(new Vector3(components[0], components[1], components[2]));
        }
    }

    /// <summary>
    /// A rotation packed into 32 bits as a unit quaternion: 9 bits for x, y and z, each within
    /// 1/512, and w rebuilt from unit length.
    /// </summary>
    public struct CompressedRotation : ICompressedType<Quaternion>
    {
        private const int bitsPerComponent = 9;

        private readonly int bits;

        private CompressedRotation(int bits)
        {
            this.bits = bits;
        }

        public CompressedRotation(IPeerToPeerDeserialiser deserialiser)
        {
            bits = deserialiser.Deserialise<int>();
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(bits);
        }

        public static CompressedRotation Create(Quaternion rotation)
        {
            return new CompressedRotation(CompressionHelper.CompressNormalisedComponents(new[] { rotation.x, rotation.y, rotation.z, rotation.w }, bitsPerComponent));
        }

        public Quaternion Decompress()
        {
            var components = new float[4];
            CompressionHelper.DecompressNormalisedComponents(bits, bitsPerComponent, ref components);
            return new Quaternion(components[0], components[1], components[2], components[3]);
        }
    }

    /// <summary>
    /// A position packed into 64 bits: each axis a signed 21-bit count of 1/1024ths, so within
    /// 1/2048 of the value from -1024 to 1024; axes beyond that are clamped.
    /// </summary>
    public struct CompressedPosition : ICompressedType<Vector3>
    {
        private readonly long bits;

        private CompressedPosition(long bits)
        {
            this.bits = bits;
        }

        public CompressedPosition(IPeerToPeerDeserialiser deserialiser)
        {
            bits = deserialiser.Deserialise<long>();
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(bits);
        }

        public static CompressedPosition Create(Vector3 position)
        {
            return new CompressedPosition(CompressedVector.Pack(position));
        }

        public Vector3 Decompress()
        {
            return CompressedVector.Unpack(bits);
        }
    }

    /// <summary>
    /// A velocity packed into 64 bits, by the same rule as a position.
    /// </summary>
    public struct CompressedVelocity : ICompressedType<Vector3>
    {
        private readonly long bits;

        private CompressedVelocity(long bits)
        {
            this.bits = bits;
        }

        public CompressedVelocity(IPeerToPeerDeserialiser deserialiser)
        {
            bits = deserialiser.Deserialise<long>();
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(bits);
        }

        public static CompressedVelocity Create(Vector3 velocity)
        {
            return new CompressedVelocity(CompressedVector.Pack(velocity));
        }

        public Vector3 Decompress()
        {
            return CompressedVector.Unpack(bits);
        }
    }

    /// <summary>
    /// A position and the velocity at it, each packed.
    /// </summary>
    public struct CompressedPositionAndVelocity : ICompressedType<Tuple<Vector3, Vector3>>
    {
        private readonly CompressedPosition position;
        private readonly CompressedVelocity velocity;

        private CompressedPositionAndVelocity(CompressedPosition position, CompressedVelocity velocity)
        {
            this.position = position;
            this.velocity = velocity;
        }

        public CompressedPositionAndVelocity(IPeerToPeerDeserialiser deserialiser)
        {
            position = new CompressedPosition(deserialiser);
            velocity = new CompressedVelocity(deserialiser);
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            position.Serialise(serialiser);
            velocity.Serialise(serialiser);
        }

        public static CompressedPositionAndVelocity Create(Tuple<Vector3, Vector3> positionAndVelocity)
        {
            return new CompressedPositionAndVelocity(CompressedPosition.Create(positionAndVelocity.item1), CompressedVelocity.Create(positionAndVelocity.item2));
        }

        public Tuple<Vector3, Vector3> Decompress()
        {
            return new Tuple<Vector3, Vector3>(position.Decompress(), velocity.Decompress());
        }
    }

    /// <summary>
    /// Packs three axes into the low 63 bits of a long, 21 bits each, x lowest.
    /// </summary>
    internal static class CompressedVector
    {
        private const int bitsPerAxis = 21;
        private const float stepsPerUnit = 1024f;
        private const long axisMask = (1L << bitsPerAxis) - 1;
        private const int largestStep = (1 << (bitsPerAxis - 1)) - 1;

        public static long Pack(Vector3 vector)
        {
            return PackAxis(vector.x) | (PackAxis(vector.y) << bitsPerAxis) | (PackAxis(vector.z) << (2 * bitsPerAxis));
        }

        public static Vector3 Unpack(long bits)
        {
            return new Vector3(UnpackAxis(bits), UnpackAxis(bits >> bitsPerAxis), UnpackAxis(bits >> (2 * bitsPerAxis)));
        }

        private static long PackAxis(float value)
        {
            int steps = (int)Math.Round(Math.Max(-largestStep, Math.Min(largestStep, value * stepsPerUnit)));
            return steps & axisMask;
        }

        private static float UnpackAxis(long bits)
        {
            // Shifting the axis up to the top of the long and back extends its sign.
            long steps = ((bits & axisMask) << (64 - bitsPerAxis)) >> (64 - bitsPerAxis);
            return steps / stepsPerUnit;
        }
    }
}
