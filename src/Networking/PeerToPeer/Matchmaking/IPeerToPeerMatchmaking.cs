namespace Lanvivia.Networking.PeerToPeer.Matchmaking
{
    /// <summary>
    /// Names one match, the same on every peer.
    /// </summary>
    public interface IPeerToPeerMatchId
    {
    }

    /// <summary>
    /// A match this peer made or joined.
    /// </summary>
    public interface IPeerToPeerMatch
    {
        IPeerToPeerMatchId matchId { get; }
    }

    /// <summary>
    /// A match that a search found.
    /// </summary>
    public interface IPeerToPeerExistingMatch
    {
        string name { get; }

        IPeerToPeerMatchId matchId { get; }

        uint numPlayers { get; }

        uint maxPlayers { get; }
    }

    /// <summary>
    /// Finds, makes, joins and stops matches. A Begin call answers through its callbacks; the
    /// matching End call starts the session in the match.
    /// </summary>
    public interface IPeerToPeerMatchmaking
    {
        void BeginFindingMatch(FindMatchRequest query, IAsynchronousOperation<FindMatchReponse> callbacks);

        void BeginCreatingMatch(CreateMatchRequest request, IAsynchronousOperation<CreateMatchResponse> callbacks);

        void BeginJoiningMatch(JoinMatchRequest request, IAsynchronousOperation<JoinMatchResponse> callbacks);

        void EndCreatingMatch(IPeerToPeerMatch match);

        void EndJoiningMatch(IPeerToPeerMatch match);

        void StopMatch(IPeerToPeerMatch match, IAsynchronousOperation<DestroyMatchResponse> callbacks);
    }

    /// <summary>
    /// The matchmaking under the name its implementations and MatchmakingController use.
    /// </summary>
    public interface IPeerToPeerMatchmaker : IPeerToPeerMatchmaking
    {
    }
}
