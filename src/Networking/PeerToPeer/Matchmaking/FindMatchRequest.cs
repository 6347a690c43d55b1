/*
 * Request to search for existing matches, filtered by the given match name filter.
 */
namespace Lanvivia.Networking.PeerToPeer.Matchmaking
{
    public class FindMatchRequest : BaseMatchmakingRequest
    {
        public readonly string matchNameFilter;

        public FindMatchRequest(string matchNameFilter)
        {
            this.matchNameFilter = matchNameFilter;
        }
    }
}
