/*
 * Notification-aware controller that forwards matchmaking requests to an IPeerToPeerMatchmaker.
 * Create builds the instance and runs the two-argument Setup. That Setup stores the matchmaker and
 * then marks the controller initialised. Each Begin method passes its request and callbacks
 * straight through to the matchmaker, so results arrive through the supplied
 * asynchronous-operation callbacks.
 */
using System;
using Lanvivia.Hierarchy;
using Lanvivia.Pattern;
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer.Matchmaking
{
    public class MatchmakingController : BaseNotificationController
    {
        private IPeerToPeerMatchmaker matchmaker;

        public MatchmakingController()
        { }

        protected override void OnInitialisationComplete()
        {
        }

        /// <summary>
        /// The one-argument Setup always throws, so a controller cannot be initialised without a
        /// matchmaker.
        /// </summary>
        protected override void Setup(IInitialiser initialiser)
        {
            throw new InvalidOperationException("Incorrect version of Setup() called.");
        }

        /// <summary>
        /// The base setup runs first, then the matchmaker is stored, and only then is isInitialised
        /// set true.
        /// </summary>
        protected void Setup(IInitialiser initialiser, IPeerToPeerMatchmaker matchmaker)
        {
            base.Setup(initialiser);

            this.matchmaker = matchmaker;

            isInitialised = true;
        }

        /// <summary>
        /// Relies on Setup having stored a matchmaker; with a null matchmaker this call throws
        /// NullReferenceException.
        /// </summary>
        public void BeginFindingMatch(FindMatchRequest request, IAsynchronousOperation<FindMatchReponse> callbacks)
        {
            matchmaker.BeginFindingMatch(request, callbacks);
        }

        public void BeginCreatingMatch(CreateMatchRequest request, IAsynchronousOperation<CreateMatchResponse> callbacks)
        {
            matchmaker.BeginCreatingMatch(request, callbacks);
        }

        /// <summary>
        /// This is the construction path that supplies both the initialiser and the matchmaker to
        /// the controller.
        /// </summary>
        public static MatchmakingController Create(IInitialiser initialiser, IPeerToPeerMatchmaker matchmaker)
        {
            MatchmakingController newObject = CreateInstance<MatchmakingController>();
            newObject.Setup(initialiser, matchmaker);

            return newObject;
        }
    }
}
