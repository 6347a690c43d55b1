/*
 * Base for matchmaking response types; its ToString gives a debug string built by TypeHelper.
 */
using Lanvivia.Helper;

namespace Lanvivia.Networking.PeerToPeer.Matchmaking
{
    public abstract class BaseMatchmakingResponse
    {
        protected BaseMatchmakingResponse()
        { }

        public override string ToString()
        {
            return TypeHelper.GetDebugString(this);
        }
    }
}
