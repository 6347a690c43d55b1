/*
 * Request to join a specific existing match that an earlier find-match search returned.
 */
namespace Lanvivia.Networking.PeerToPeer.Matchmaking
{
    public class JoinMatchRequest : BaseMatchmakingRequest
    {
        public readonly IPeerToPeerExistingMatch match;

        public JoinMatchRequest(IPeerToPeerExistingMatch match)
        {
            this.match = match;
        }
    }
}
