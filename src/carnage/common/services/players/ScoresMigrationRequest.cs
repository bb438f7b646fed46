/*
 * Migrates a user's high score pairs, with the user given as a string id. The response reports how
 * many scores were migrated.
 */
using online.common;

namespace carnage.common.services.players
{
    [RhRoute("/migratescores", "POST")]
    [RhAuthenticated]
    public class ScoresMigrationRequest
    {
        public string userId { get; set; }
        public HighScorePair[] HighScorePairs { get; set; }
    }

    public class ScoresMigrationResponse
    {
        public int numberOfScoresMigrated { get; set; }
    }
}
