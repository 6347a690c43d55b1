/*
 * Base for matchmaking request types; its ToString gives a debug string built by TypeHelper.
 */
using Lanvivia.Helper;

namespace Lanvivia.Networking.PeerToPeer.Matchmaking
{
    public abstract class BaseMatchmakingRequest
    {
        protected BaseMatchmakingRequest()
        { }

        public override string ToString()
        {
            return TypeHelper.GetDebugString(this);
        }
    }
}
