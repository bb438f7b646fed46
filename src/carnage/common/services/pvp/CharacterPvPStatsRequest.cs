/*
 * Fetches pvp stats for one character by name: rank, victory points, power, skills as a
 * string-to-int map, and win and loss counts.
 */
using System.Collections.Generic;
using online.common;

namespace carnage.common.services.pvp {
    [RhRoute("/characterpvpstats", "POST")]
    [RhAuthenticated]
    public class CharacterPvPStatsRequest {
        public string characterName { get; set; }
    }

    public class CharacterPvPStatsResponse {
        public int rank { get; set; }
        public long victoryPoint { get; set; }
        public string characterName { get; set; }
        public long power { get;  set; }
        public Dictionary<string, int> skills { get; set; }
        public int win { get; set; }
        public int loss { get; set; }
    }
}
