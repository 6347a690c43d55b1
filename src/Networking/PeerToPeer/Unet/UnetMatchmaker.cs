/*
 * Implements matchmaking on a UnetManager's engine matchmaker. Each Begin call forwards its
 * request, and when the engine answers, Answer either reports OnComplete with a built response or
 * OnFailed with the engine's extendedInfo. The End calls pass the chosen match to the manager's
 * OnMatchCreate or OnMatchJoined. Instances must come from Create: the one-argument Setup throws,
 * and the private Setup also starts the manager's matchmaker before any request is made.
 */
namespace Lanvivia.Networking.PeerToPeer.Unet
{
	using System;
	using Lanvivia.Error;
	using Lanvivia.Hierarchy;
	using Lanvivia.Networking.PeerToPeer.Matchmaking;
	using Lanvivia.Networking.PeerToPeer.Unet.Matchmaking;
	using Lanvivia.UnityWrapper;
	using UnityEngine.Networking.Match;

	/// <summary>
	/// Matchmaking through the engine's matchmaker. A made match starts the host and a joined one
	/// starts the client, through the manager's match callbacks.
	/// </summary>
	public class UnetMatchmaker : BaseNotificationObject, IPeerToPeerMatchmaker
	{
		private const int ResultPageSize = 20;

		private UnetManager networkManager;

		protected override void Setup(IInitialiser initialiser)
		{
			throw new InvalidOperationException("Incorrect version of Setup() called.");
		}

		private void Setup(IInitialiser initialiser, UnetManager networkManager)
		{
			base.Setup(initialiser);

			this.networkManager = networkManager;
			networkManager.StartMatchMaker();
		}

		/// <summary>
		/// The response factory runs only on success, so a failed call never reads matchInfo or
		/// matchList.
		/// </summary>
		private static void Answer<TResponse>(bool success, string extendedInfo, IAsynchronousOperation<TResponse> callbacks, Func<TResponse> response)
		{
			if (success)
			{
				callbacks.OnComplete(response());
			}
			else
			{
				callbacks.OnFailed(new LogError(extendedInfo));
			}
		}

		public void BeginFindingMatch(FindMatchRequest query, IAsynchronousOperation<FindMatchReponse> callbacks)
		{
			// Asks for page 0, holding at most ResultPageSize (20) matches that pass the name
			// filter.
			this.networkManager.matchMaker.ListMatches(0, ResultPageSize, query.matchNameFilter, true, 0, 0, (success, extendedInfo, matchList) =>
			{
				Answer(success, extendedInfo, callbacks, () =>
				{
					FindMatchReponse response = new FindMatchReponse();
					foreach (MatchInfoSnapshot snapshot in matchList)
					{
						response.AddMatch(new UnetExistingMatchSnapshot(snapshot));
					}

					return response;
				});
			});
		}

		public void BeginCreatingMatch(CreateMatchRequest request, IAsynchronousOperation<CreateMatchResponse> callbacks)
		{
			this.networkManager.matchMaker.CreateMatch(request.matchName, request.maxPlayers, true, string.Empty, string.Empty, string.Empty, 0, 0, (success, extendedInfo, matchInfo) =>
			{
				Answer(success, extendedInfo, callbacks, () => new CreateMatchResponse(new UnetMatch(matchInfo)));
			});
		}

		public void BeginJoiningMatch(JoinMatchRequest request, IAsynchronousOperation<JoinMatchResponse> callbacks)
		{
			// Throws InvalidCastException if the request's match id is not a UnetMatchId.
			NetworkID networkId = ((UnetMatchId)request.match.matchId).networkId;

			this.networkManager.matchMaker.JoinMatch(networkId, string.Empty, string.Empty, string.Empty, 0, 0, (success, extendedInfo, matchInfo) =>
			{
				Answer(success, extendedInfo, callbacks, () => new JoinMatchResponse(new UnetMatch(matchInfo)));
			});
		}

		public void EndCreatingMatch(IPeerToPeerMatch match)
		{
			// Reports success with no extra info, so the manager acts on the matchInfo that
			// BeginCreatingMatch wrapped.
			this.networkManager.OnMatchCreate(true, null, ((UnetMatch)match).matchInfo);
		}

		public void EndJoiningMatch(IPeerToPeerMatch match)
		{
			this.networkManager.OnMatchJoined(true, null, ((UnetMatch)match).matchInfo);
		}

		public void StopMatch(IPeerToPeerMatch match, IAsynchronousOperation<DestroyMatchResponse> callbacks)
		{
			NetworkID networkId = ((UnetMatch)match).matchInfo.networkId;

			this.networkManager.matchMaker.DestroyMatch(networkId, 0, (success, extendedInfo) =>
			{
				Answer(success, extendedInfo, callbacks, () => new DestroyMatchResponse(match));
			});
		}

		public static UnetMatchmaker Create(IInitialiser initialiser, UnetManager networkManager)
		{
			UnetMatchmaker matchmaker = CreateInstance<UnetMatchmaker>();
			matchmaker.Setup(initialiser, networkManager);

			return matchmaker;
		}
	}
}
