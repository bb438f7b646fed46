/*
 * Declares the client-side contract for leaderboard queries by map, by user and near a given
 * entry, each returning a pending IServiceRequest typed by its response.
 */
namespace online.client.services.leaderboards
{
	using online.client.bootstrap;
	using online.common.services.leaderboards;

	public interface ILeaderboardsClient
	{
		IServiceRequest<UserLeaderboardsResponse> GetUserLeaderboardsByMaps(string userId, string[] maps, string[] reportMetaKeys = null);

		IServiceRequest<LeaderboardsByMapResponse> GetLeaderboardsByMap(
			string map,
			string matchType,
			string[] userIds = null,
			LeaderboardStatEntryView view = null,
			string[] reportMetaKeys = null,
			int startRank = 0,
			int limit = 0);

		/// <summary>
		/// Unlike GetLeaderboardsByMap, the match type comes before the map name and limit defaults
		/// to 200 rather than 0, so positional arguments do not carry over between the two.
		/// </summary>
		IServiceRequest<LeaderboardsByMapResponse> GetLeaderboardsForMap(
			string matchtypeID,
			string mapName,
			LeaderboardStatEntryView view = null,
			int startRank = 0,
			int limit = 200,
			string[] reportMetaKeys = null);

		IServiceRequest<LeaderboardsByMapResponse> GetLeaderboardsNearMeForMap(
			string leaderbaordDefId,
			string mapName,
			int limit = 200,
			LeaderboardStatEntryView view = null);
	}

}
