/*
 * Immutable request to create a match, holding the requested match name and the player limit.
 */
namespace Lanvivia.Networking.PeerToPeer.Matchmaking
{
    public class CreateMatchRequest : BaseMatchmakingRequest
    {
        public readonly string matchName;
        public readonly uint maxPlayers;

        public CreateMatchRequest(string name, uint maxPlayers)
        {
            matchName = name;
            this.maxPlayers = maxPlayers;
        }
    }
}
