using Lanvivia.Networking.PeerToPeer;

namespace Game
{
    /// <summary>
    /// The behaviour of the game's machine prefab, one for each player in a session.
    /// </summary>
    public class GameMachine : BasePeerToPeerBehaviour
    {
    }
}
