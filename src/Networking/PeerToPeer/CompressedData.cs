namespace Lanvivia.Networking.PeerToPeer
{
    /// <summary>
    /// A unit vector packed into 32 bits by CompressionHelper.
    /// </summary>
    public struct CompressedNormal : IPeerToPeerSerialisation, IPeerToPeerDeserialisation
    {
        private readonly int bits;

        public CompressedNormal(IPeerToPeerDeserialiser deserialiser)
        {
            bits = deserialiser.Deserialise<int>();
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(bits);
        }
    }

    /// <summary>
    /// A rotation packed into 32 bits.
    /// </summary>
    public struct CompressedRotation : IPeerToPeerSerialisation, IPeerToPeerDeserialisation
    {
        private readonly int bits;

        public CompressedRotation(IPeerToPeerDeserialiser deserialiser)
        {
            bits = deserialiser.Deserialise<int>();
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(bits);
        }
    }

    /// <summary>
    /// A position packed into 64 bits.
    /// </summary>
    public struct CompressedPosition : IPeerToPeerSerialisation, IPeerToPeerDeserialisation
    {
        private readonly long bits;

        public CompressedPosition(IPeerToPeerDeserialiser deserialiser)
        {
            bits = deserialiser.Deserialise<long>();
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(bits);
        }
    }

    /// <summary>
    /// A velocity packed into 64 bits.
    /// </summary>
    public struct CompressedVelocity : IPeerToPeerSerialisation, IPeerToPeerDeserialisation
    {
        private readonly long bits;

        public CompressedVelocity(IPeerToPeerDeserialiser deserialiser)
        {
            bits = deserialiser.Deserialise<long>();
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(bits);
        }
    }

    /// <summary>
    /// A position and the velocity at it, each packed.
    /// </summary>
    public struct CompressedPositionAndVelocity : IPeerToPeerSerialisation, IPeerToPeerDeserialisation
    {
        private readonly CompressedPosition position;
        private readonly CompressedVelocity velocity;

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
    }
}
