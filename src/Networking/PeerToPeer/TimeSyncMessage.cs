/*
 * Network message carrying a single MonotonicTime value. Serialise writes that value and the
 * deserialising constructor reads it back.
 */
using Lanvivia.Timing;

namespace Lanvivia.Networking.PeerToPeer
{
    public class TimeSyncMessage : BasePeerToPeerMessage
    {
        [SerialiseInclude]
        public readonly MonotonicTime time;

        public TimeSyncMessage(MonotonicTime time)
        {
            this.time = time;
        }

        /// <summary>
        /// Unlike the spawn messages, this does not chain a base deserialising constructor; only
        /// the time field is read.
        /// </summary>
        protected TimeSyncMessage(IPeerToPeerDeserialiser deserialiser)
        {
            deserialiser.Deserialise(out time);
        }

        public override void Serialise(IPeerToPeerSerialiser serialiser)
        {
            serialiser.Serialise(time);
        }
    }
}
