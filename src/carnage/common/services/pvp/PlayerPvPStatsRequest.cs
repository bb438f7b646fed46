/*
 * Route with no parameters that returns the player's rank and victory points, plus power, skills,
 * wins and losses per character, each in a dictionary keyed by string.
 */
using System.Collections.Generic;
using online.common;

namespace carnage.common.services.pvp {
    [RhRoute("/playerpvpstats", "POST")]
    [RhAuthenticated]
    public class PlayerPvPStatsRequest {
    }

    public class PlayerPvPStatsResponse {
        public int rank { get; set; }
        public long victoryPoint { get; set; }
        public Dictionary<string, long> allPower { get; set; }
        public Dictionary<string, Dictionary<string,int>> allSkills { get; set; }
        public Dictionary<string, int> allWin { get; set; }
        public Dictionary<string, int> allLoss { get; set; }
    }
}
