namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// From where in the leaderboard should we start loading.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// Load from the top scores.
        /// </summary>
        TopScores = 1,
        /// <summary>
        /// Load starting at the current player's score.
        /// </summary>
        PlayerCentered = 2
    }
}
