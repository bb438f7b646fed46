using online.common.services.matches;

/// <summary>
/// A match report's parts; a player's line is their outcome and stats.
/// </summary>
public class SubmitMatchReportRequest
{
    public class PlayerStat
    {
        public string userId { get; set; }
        public MatchOutcome outcome { get; set; }
        public Stat[] stats { get; set; }
    }
}
