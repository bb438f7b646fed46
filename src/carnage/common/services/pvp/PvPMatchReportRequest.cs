using online.common;
using online.common.services.itemtx;
using online.common.services.matches;

namespace carnage.common.services.pvp
{
    /// <summary>
    /// The player's side of a PvP match; the match id goes in the route.
    /// </summary>
    [RhRoute("/pvpmatchreport/{matchId}", "POST")]
    [RhAuthenticated]
    public class PvPMatchReportRequest
    {
        public string myCharacterName { get; set; }
        public MatchOutcome myOutcome { get; set; }
        public bool isFriend { get; set; }
        public MatchEvent[] events { get; set; }
    }

    /// <summary>
    /// The character's new PvP stats, the victory points earned and the reward given.
    /// </summary>
    public class PvPMatchReportResponse
    {
        public CharacterPvPStatsResponse characterPvPStats { get; set; }
        public long victoryPointsEarned { get; set; }
        public ItemTxResponse.TxOutputDTO txOutput { get; set; }
    }
}
