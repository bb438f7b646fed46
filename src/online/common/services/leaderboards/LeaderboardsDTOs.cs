namespace online.common.services.leaderboards
{
    /// <summary>
    /// Narrows a leaderboard to the entries whose report meta has this value.
    /// </summary>
    public class LeaderboardStatEntryView
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// A leaderboard query: the map and match type name the board; userIds narrows it to those
    /// users, nearMe to the entries around the caller's own rank.
    /// </summary>
    [RhRoute("/leaderboards/map", "POST")]
    [RhAuthenticated]
    public class LeaderboardsByMapRequest
    {
        public string map { get; set; }
        public string matchType { get; set; }
        public string[] userIds { get; set; }
        public LeaderboardStatEntryView view { get; set; }
        public string[] reportMetaKeys { get; set; }
        public int startRank { get; set; }
        public int limit { get; set; }
        public bool nearMe { get; set; }
    }

    public class LeaderboardDTO
    {
        public string matchType { get; set; }
        public LeaderboardEntry[] entries { get; set; }
    }

    public class LeaderboardsByMapResponse
    {
        public string map { get; set; }
        public LeaderboardDTO[] leaderboards { get; set; }
    }

    [RhRoute("/leaderboards/user", "POST")]
    [RhAuthenticated]
    public class UserLeaderboardsRequest
    {
        public string userId { get; set; }
        public string[] maps { get; set; }
        public string[] reportMetaKeys { get; set; }
    }

    public class UserLeaderboardsResponse
    {
        public LeaderboardsByMapResponse[] leaderboards { get; set; }
    }
}
