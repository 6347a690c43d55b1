/*
 * Counts the messages and serialised bytes seen, per message type. The manager keeps one handler
 * for incoming traffic and one for outgoing, and feeds each message's type and its
 * PeerToPeerStatsGathering size to AddMessage.
 */
using System;
using Lanvivia.Collections.Generic;

namespace Lanvivia.Networking.PeerToPeer
{
    public class PeerToPeerMessageStats
    {
        public int numMessages { get; private set; }
        public int numBytes { get; private set; }

        public PeerToPeerMessageStats()
        {
        }

        //// Public Methods
        public void AddMessage(int size)
        {
            // The totals start at zero and only grow until ResetStats discards the entry.
            this.numBytes += size;
            ++this.numMessages;
        }
    }

    public class PeerToPeerMessageStatsHandler : IPeerToPeerMessageStatsHandler
    {
        public void AddMessage(Type messageType, PeerToPeerStatsGathering statsGathering)
        {
            PeerToPeerMessageStats messageStats;

            bool statsExist = statsByType.TryGetValue(messageType, out messageStats);
            int messageSize = statsGathering.serialisedSize;

            // The first message of a type creates its entry.
            if (!statsExist)
            {
                messageStats = new PeerToPeerMessageStats();
                statsByType.Add(messageType, messageStats);
            }

            messageStats.AddMessage(messageSize);
        }

        public void AddMessage<TMessage>(PeerToPeerStatsGathering statsGathering)
            where TMessage : IPeerToPeerMessage
        {
            Type messageType = typeof(TMessage);
            AddMessage(messageType, statsGathering);
        }

        public IEnumerable<Type> allMessageTypes
        {
            get
            {
                // Holds only the types seen since the last reset.
                return statsByType.Keys;
            }
        }

        public PeerToPeerMessageStats GetStatsForMessageType(Type messageType)
        {
            // Query only types listed by allMessageTypes.
            return statsByType[messageType];
        }

        public void ResetStats()
        {
            statsByType.Clear();
        }

        //// Members
        private Dictionary<Type, PeerToPeerMessageStats> statsByType = new Dictionary<Type, PeerToPeerMessageStats>();
    }
}
