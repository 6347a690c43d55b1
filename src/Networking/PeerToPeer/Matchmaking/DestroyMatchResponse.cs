/*
 * Response to a destroy-match operation, holding the affected peer-to-peer match.
 */
namespace Lanvivia.Networking.PeerToPeer.Matchmaking
{
    public class DestroyMatchResponse : BaseMatchmakingResponse
    {
        public readonly IPeerToPeerMatch match;

        public DestroyMatchResponse(IPeerToPeerMatch match)
        {
            this.match = match;
        }
    }
}
