namespace carnage.common.services.carnmatch
{
    /// <summary>
    /// Types of matches were supporting with this game. Used in CarnMatch requests.
    /// </summary>
    public enum CarnMatchType
    {
        /// <summary>
        /// These numbers go out in requests, so they must stay fixed; score (1000) sorts before pvp
        /// (1001).
        /// </summary>
        matchmaking = 0,
        pvp = 1001,
        score = 1000,
        fireteam = 1002
    }

    public enum CarnMatchResponseStatus
    {
        /// <summary>
        /// Only 0 is success; 2 to 4 say why a match or fireteam call failed.
        /// </summary>
        Success                 = 0,
        Failure                 = 1,
        StaminaFailure          = 2,
        FireteamJoinFailure     = 3,
        FireteamCompletedFailure = 4,
    }
}
