/*
 * Wraps an engine NetworkID so matches can be compared and used as keys. Equals and GetHashCode
 * both go through networkId, so two wrappers of the same id count as one match.
 */
using Lanvivia.Networking.PeerToPeer.Matchmaking;

using UnityEngine.Networking.Match;

namespace Lanvivia.Networking.PeerToPeer.Unet.Matchmaking
{
    /// <summary>
    /// A match's UNET network id, compared by value.
    /// </summary>
    public class UnetMatchId : IPeerToPeerMatchId
    {
        public readonly NetworkID networkId;

        public UnetMatchId(NetworkID networkId)
        {
            this.networkId = networkId;
        }

        public override bool Equals(object other)
        {
            var otherId = other as UnetMatchId;
            // Null, and any id type other than UnetMatchId, is never equal.
            return otherId != null && otherId.networkId == networkId;
        }

        public override int GetHashCode()
        {
            return networkId.GetHashCode();
        }

        public override string ToString()
        {
            return networkId.ToString();
        }
    }
}
