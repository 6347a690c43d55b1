/*
 * Response to a find-match request that collects the existing matches found. The matchmaker
 * appends them one at a time with AddMatch, and readers enumerate them in the order they were
 * added.
 */
using Lanvivia.Collections.Generic;

namespace Lanvivia.Networking.PeerToPeer.Matchmaking
{
    public class FindMatchReponse : BaseMatchmakingResponse
    {
        private readonly List<IPeerToPeerExistingMatch> matchList;

        public FindMatchReponse()
        {
            matchList = new List<IPeerToPeerExistingMatch>();
        }

        /// <summary>
        /// Returns the internal list itself, so matches added later with AddMatch also appear
        /// through this property.
        /// </summary>
        public IEnumerable<IPeerToPeerExistingMatch> matches
        {
            get
            {
                return matchList;
            }
        }

        public void AddMatch(IPeerToPeerExistingMatch newMatch)
        {
            matchList.Add(newMatch);
        }
    }
}
