using System.Collections.Generic;

namespace online.common.services
{
    /// <summary>
    /// One row of a leaderboard: the user, their rank, their stat and the meta of the report that
    /// set it.
    /// </summary>
    public class LeaderboardEntry
    {
        public class ReportInfo
        {
            public Dictionary<string, string> meta { get; set; }
        }

        public UserInfo userInfo { get; set; }
        public int rank { get; set; }
        public float statValue { get; set; }
        public ReportInfo reportInfo { get; set; }
    }
}
