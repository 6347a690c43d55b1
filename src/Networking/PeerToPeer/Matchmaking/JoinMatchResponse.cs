/*
 * Response to a join request, holding the peer-to-peer match that was joined.
 */
namespace Lanvivia.Networking.PeerToPeer.Matchmaking
{
    public class JoinMatchResponse : BaseMatchmakingResponse
    {
        public readonly IPeerToPeerMatch match;

        public JoinMatchResponse(IPeerToPeerMatch match)
        {
            this.match = match;
        }
    }
}
