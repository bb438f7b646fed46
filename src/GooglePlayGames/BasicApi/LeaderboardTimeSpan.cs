namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The leaderboard time span.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Consider only scores from the last day.
        /// </summary>
        Daily = 1,
        /// <summary>
        /// Consider only scores from the last week.
        /// </summary>
        Weekly = 2,
        /// <summary>
        /// Consider all available scores.
        /// </summary>
        AllTime = 3
    }
}
