/*
 * Builds leaderboard requests. User leaderboards across several maps use their own request type.
 * The three map queries all fill a LeaderboardsByMapRequest and pass through Query, differing only
 * in which fields they set and in their defaults.
 */
using online.client.bootstrap;
using online.common.services.leaderboards;

namespace online.client.services.leaderboards
{
    /// <summary>
    /// Leaderboard queries; every form goes to the one leaderboard route.
    /// </summary>
    public class LeaderboardsClient : AbstractServiceClient, ILeaderboardsClient
    {
        public LeaderboardsClient(RequestFactory requestFactory) : base(requestFactory)
        {
        }

        /// <summary>
        /// Sends the user id, maps and optional meta keys as given; a null reportMetaKeys goes
        /// through as null.
        /// </summary>
        public IServiceRequest<UserLeaderboardsResponse> GetUserLeaderboardsByMaps(string userId, string[] maps, string[] reportMetaKeys = null)
        {
            return CreatePostServiceRequest<UserLeaderboardsRequest, UserLeaderboardsResponse>()
                .WithPostBody(new UserLeaderboardsRequest { userId = userId, maps = maps, reportMetaKeys = reportMetaKeys });
        }

        public IServiceRequest<LeaderboardsByMapResponse> GetLeaderboardsByMap(string map, string matchType, string[] userIds = null, LeaderboardStatEntryView view = null, string[] reportMetaKeys = null, int startRank = 0, int limit = 0)
        {
            // Leaves the limit at 0 unless the caller gives one, while the other two map forms
            // default to 200.
            return Query(new LeaderboardsByMapRequest { map = map, matchType = matchType, userIds = userIds, view = view, reportMetaKeys = reportMetaKeys, startRank = startRank, limit = limit });
        }

        /// <summary>
        /// Takes the match type before the map name, the reverse of GetLeaderboardsByMap.
        /// </summary>
        public IServiceRequest<LeaderboardsByMapResponse> GetLeaderboardsForMap(string matchtypeID, string mapName, LeaderboardStatEntryView view = null, int startRank = 0, int limit = 200, string[] reportMetaKeys = null)
        {
            return Query(new LeaderboardsByMapRequest { map = mapName, matchType = matchtypeID, view = view, reportMetaKeys = reportMetaKeys, startRank = startRank, limit = limit });
        }

        public IServiceRequest<LeaderboardsByMapResponse> GetLeaderboardsNearMeForMap(string leaderbaordDefId, string mapName, int limit = 200, LeaderboardStatEntryView view = null)
        {
            // Puts the def id in the matchType field and sets nearMe; startRank, userIds and
            // reportMetaKeys are not set.
            return Query(new LeaderboardsByMapRequest { map = mapName, matchType = leaderbaordDefId, view = view, limit = limit, nearMe = true });
        }

        IServiceRequest<LeaderboardsByMapResponse> Query(LeaderboardsByMapRequest request)
        {
            return CreatePostServiceRequest<LeaderboardsByMapRequest, LeaderboardsByMapResponse>().WithPostBody(request);
        }
    }
}
