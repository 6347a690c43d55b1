/*
 * Adapts a Unity matchmaking MatchInfo to IPeerToPeerMatch, exposing its network id as a freshly
 * built UnetMatchId on each read.
 */
using Lanvivia.Networking.PeerToPeer.Matchmaking;

using UnityEngine.Networking.Match;

namespace Lanvivia.Networking.PeerToPeer.Unet.Matchmaking
{
    public class UnetMatch : IPeerToPeerMatch
    {
        public readonly MatchInfo matchInfo;

        public UnetMatch(MatchInfo matchInfo)
        {
            this.matchInfo = matchInfo;
        }

        public IPeerToPeerMatchId matchId
        {
            get { return new UnetMatchId(matchInfo.networkId); }
        }

        public override string ToString()
        {
            return Lanvivia.Helper.TypeHelper.GetDebugString(this);
        }
    }
}
