// A stand-in for the engine's matchmaking, not the engine: a plain list of matches in this process
// (Host can add one as if another machine had made it). Create, list, join and destroy work on that
// list and answer on the next frame; no service is reached.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking.Match
{
    /// <summary>
    /// Each matchmaking call answers from one static list shared by every instance, through a
    /// coroutine that waits one frame and then passes success, or a reason for failure, to the
    /// callback.
    /// </summary>
    public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

    public delegate void BasicResponseDelegate(bool success, string extendedInfo);

    public enum NetworkID : ulong
    {
    }

    public class MatchInfo
    {
        public NetworkID networkId { get; internal set; }
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; internal set; }

        public string name { get; internal set; }

        public int maxSize { get; internal set; }

        public int currentSize { get; internal set; }
    }

    public class NetworkMatch : MonoBehaviour
    {
        internal static readonly List<MatchInfoSnapshot> matches = new List<MatchInfoSnapshot>();
        private static ulong nextId;

        internal static MatchInfoSnapshot AddMatch(string matchName, uint matchSize)
        {
            var match = new MatchInfoSnapshot { networkId = (NetworkID)(++nextId), name = matchName, maxSize = (int)matchSize, currentSize = 1 };
            matches.Add(match);
            return match;
        }

        private IEnumerator Answer(System.Action answer)
        {
            yield return null;
            answer();
        }

        /// <summary>
        /// Advertising, password, addresses, Elo score and domain are ignored here; the engine
        /// sends them with its request.
        /// </summary>
        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            return StartCoroutine(Answer(() =>
            {
                MatchInfoSnapshot match = AddMatch(matchName, matchSize);
                callback(true, null, new MatchInfo { networkId = match.networkId });
            }));
        }

        /// <summary>
        /// The matches whose names hold the filter, the page asked for.
        /// </summary>
        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            return StartCoroutine(Answer(() =>
            {
                var found = matches.Where(match => match.name.Contains(matchNameFilter ?? string.Empty)).Skip(startPageNumber * resultPageSize).Take(resultPageSize).ToList();
                callback(true, null, found);
            }));
        }

        /// <summary>
        /// Fails for a match that is gone or full.
        /// </summary>
        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            // The password is ignored here, so any call joins a match that still has room.
            return StartCoroutine(Answer(() =>
            {
                MatchInfoSnapshot match = matches.FirstOrDefault(current => current.networkId == netId);
                if (match == null || match.currentSize >= match.maxSize)
                {
                    callback(false, match == null ? "No such match" : "The match is full", null);
                    return;
                }
                match.currentSize++;
                callback(true, null, new MatchInfo { networkId = netId });
            }));
        }

        public Coroutine DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
        {
            return StartCoroutine(Answer(() =>
            {
                bool removed = matches.RemoveAll(match => match.networkId == netId) > 0;
                callback(removed, removed ? null : "No such match");
            }));
        }
    }
}
