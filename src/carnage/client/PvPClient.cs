/*
 * Builds the PvP service requests: stats for the player or a named character, opponent search,
 * match creation and match reporting. No success handlers are attached and no state is kept, so
 * nothing is cached locally.
 */
using carnage.common.services.pvp;
using online.client.bootstrap;
using online.common.services.matches;
using Rules;

namespace carnage.client
{
	public class PvPClient : AbstractServiceClient
	{
		public PvPClient(RequestFactory requestFactory)
			: base(requestFactory)
		{			
		}

		public IServiceRequest<PlayerPvPStatsResponse> GetPlayerPvPStats()
		{
			// No body is attached to this request.
			return this.CreatePostServiceRequest<PlayerPvPStatsRequest, PlayerPvPStatsResponse>();
		}

		public IServiceRequest<CharacterPvPStatsResponse> GetCharacterPvPStats(string characterName)
		{
			var request = new CharacterPvPStatsRequest() {characterName = characterName};
			return this.CreatePostServiceRequest<CharacterPvPStatsRequest, CharacterPvPStatsResponse>()
				.WithPostBody(request);
		}

		public IServiceRequest<FindPvPOpponentResponse> FindOpponent(string characterName, int battleType_id,
			bool refreshOpponentList)
		{
			// refreshOpponentList is passed through as refreshList, together with the battle type
			// id and the character name.
			FindPvPOpponentRequest request = new FindPvPOpponentRequest()
			{
				refreshList = refreshOpponentList,
				battleTypeID = battleType_id,
				characterName = characterName,
			};
			var dick = this.CreatePostServiceRequest<FindPvPOpponentRequest, FindPvPOpponentResponse>()
				.WithPostBody(request);

			return dick;
		}

		public IServiceRequest<CreatedPvPMatchResponse> StartMatch(
			string map
		)
		{
			return this.CreatePostServiceRequest<CreatePvPMatchRequest, CreatedPvPMatchResponse>()
				.WithPostBody(new CreatePvPMatchRequest()
				{
					map = map,
				});
		}

		public IServiceRequest<PvPMatchReportResponse> ReportMatch(
				string match_id,
				string characterName,
				MatchOutcome matchOutcome,
				bool pvpFriend,
				MatchEvent[] evts
			)
		{
			var request = new PvPMatchReportRequest()
			{
				myCharacterName = characterName,
				myOutcome = matchOutcome,
				isFriend = pvpFriend,
				events = evts,
			};

			// The match id goes into the {matchId} URI token, while the character name, outcome,
			// friend flag and events go in the body.
			return this.CreatePostServiceRequest<PvPMatchReportRequest, PvPMatchReportResponse>()
					   .WithPostBody(request)
					   .WithUriToken("{matchId}", match_id);
		}
	}
}
