/*
 * Wraps one long for peer messages; the deserialising constructor reads back the single long that
 * Serialise writes.
 */
using Lanvivia.Networking.PeerToPeer;

namespace Lanvivia.NetworkManagement
{
    /// <summary>
    /// A 64-bit identifier that travels between peers.
    /// </summary>
    public struct LongId : IPeerToPeerSerialisation, IPeerToPeerDeserialisation
    {
        private readonly long value;

        public LongId(IPeerToPeerDeserialiser deserialiser)
        {
            // Reads and writes must stay matched, or the fields that follow will not line up.
            value = deserialiser.Deserialise<long>();
        }

        public void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(value);
        }
    }
}
