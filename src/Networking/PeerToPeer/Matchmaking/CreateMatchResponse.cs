/*
 * Response to a create-match request, holding the resulting peer-to-peer match.
 */
namespace Lanvivia.Networking.PeerToPeer.Matchmaking
{
    public class CreateMatchResponse : BaseMatchmakingResponse
    {
        public readonly IPeerToPeerMatch match;

        public CreateMatchResponse(IPeerToPeerMatch match)
        {
            this.match = match;
        }
    }
}
