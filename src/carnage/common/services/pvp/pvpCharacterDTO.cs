/*
 * One user's pvp record for one character type: power, skill points held and spent, skill map, win
 * and loss counts, and blood ore spent.
 */
using System.Collections.Generic;

namespace carnage.common.services.pvp
{
    public class pvpCharacterDTO
    {
        public long userid { get; set; }
        public int characterType { get; set; }
        public long pvpPower { get; set; }
        public long skillPoints { get; set; }
        public Dictionary<string, int> skills { get; set; }
        public int win { get; set; }
        public int loss { get; set; }
        public long skillPointsSpent { get; set; }
        public long bloodOreSpent { get; set; }
    }
}
