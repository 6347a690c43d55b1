/*
 * Carries a message's serialised size in bytes to the stats handlers.
 */
namespace Lanvivia.Networking.PeerToPeer
{
    public class PeerToPeerStatsGathering
    {
        public readonly int serialisedSize;

        public PeerToPeerStatsGathering(int serialisedSize)
        {
            this.serialisedSize = serialisedSize;
        }
    }
}
