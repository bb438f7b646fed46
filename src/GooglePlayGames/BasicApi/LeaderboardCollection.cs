namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The leaderboard collection.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// The collection featuring all players.
        /// </summary>
        Public = 1,
        /// <summary>
        /// The collection featuring only social-network friends.
        /// </summary>
        Social = 2
    }
}
