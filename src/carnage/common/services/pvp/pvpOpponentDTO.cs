/*
 * Opponent entry shown for pvp: player name, user id, victory points, character id, name, level
 * and power, wargear as a string map, blood ore and victory point rewards, and win and loss
 * counts.
 */
using System.Collections.Generic;

namespace carnage.common.services.pvp
{
    public class pvpOpponentDTO {
        public string playerName { get; set; }
        public long victoryPoint { get; set; }
        public long userid { get; set; }
        public long characterDataId { get; set; }

        public string characterName { get; set; }
        public int characterLevel { get; set; }

        public long characterPower { get; set; }
        public Dictionary<string, string> wargear { get; set; }

        public long bloodOreReward { get; set; }
        public long victoryPointsReward { get; set; }

        public int win { get; set; }
        public int loss { get; set; }

        /// <summary>
        /// Prints only three fields, for example
        /// pvpOpponentDTO{playerName=A;userID=7;characterName=B}. The doubled braces in the format
        /// string produce literal braces.
        /// </summary>
        public override string ToString() {
            return string.Format("pvpOpponentDTO{{playerName={0};userID={1};characterName={2}}}", playerName, userid, characterName);
        }
    }
}
