/*
 * Route that uploads the player's achievements as one string.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/setachievements", "POST")]
    [RhAuthenticated]
    public class PlayerSetAchievementsRequest
    {
        public string Achievements { get; set; }
    }    
}
