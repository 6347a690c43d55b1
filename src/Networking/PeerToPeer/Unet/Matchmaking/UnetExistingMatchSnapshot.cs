/*
 * Adapts a Unity matchmaking MatchInfoSnapshot, one entry from a match listing, to
 * IPeerToPeerExistingMatch. Every property reads the wrapped snapshot on each access, so the
 * values are only as current as the snapshot passed in.
 */
using Lanvivia.Networking.PeerToPeer.Matchmaking;
using Lanvivia.Networking.PeerToPeer.Unet.Matchmaking;

using UnityEngine.Networking.Match;

namespace Lanvivia.Networking.PeerToPeer.Unet.Matchmaking
{
    public class UnetExistingMatchSnapshot : IPeerToPeerExistingMatch
    {
        private MatchInfoSnapshot snapshot;

        public UnetExistingMatchSnapshot(MatchInfoSnapshot snapshot)
        {
            this.snapshot = snapshot;
        }

        public string name
        {
            get { return snapshot.name; }
        }

        public IPeerToPeerMatchId matchId
        {
            // A new UnetMatchId wrapping the snapshot's network id is built on every read.
            get { return new UnetMatchId(snapshot.networkId); }
        }

        public uint numPlayers
        {
            get { return (uint)snapshot.currentSize; }
        }

        public uint maxPlayers
        {
            get { return (uint)snapshot.maxSize; }
        }

        public override string ToString()
        {
            return Lanvivia.Helper.TypeHelper.GetDebugString(this);
        }
    }
}
