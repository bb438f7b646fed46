using Rules;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Facts about the mission being played: its star score thresholds, its map name for
    /// leaderboards and matches, and whether a level is being played.
    /// </summary>
    public static class LevelHelper
    {
        private static readonly string[] STAR_THRESHOLD_KEYS = { "OneStarThreshold", "TwoStarThreshold", "ThreeStarThreshold" };

        /// <summary>
        /// The scores for one, two and three stars on the current mission at the challenge: the
        /// challenge's threshold percents of the best possible score, rounded to the nearest 5.
        /// </summary>
        public static int[] ComputeStarThresholdsForCurrentMission(int challengeIndex)
        {
            SessionData session = Singleton<GameManager>.Instance.SessionData;
            Challenge challenge = session.currentMission.challengeList[challengeIndex];
            float best = session.BestPossibleMissionScore(challenge);
            int[] thresholds = new int[STAR_THRESHOLD_KEYS.Length];
            for (int i = 0; i < thresholds.Length; i++)
            {
                int percent;
                int.TryParse(challenge.data.Get(STAR_THRESHOLD_KEYS[i]), out percent);
                thresholds[i] = (int)(Mathf.Round(percent * best * 0.01f / 5) * 5);
            }
            return thresholds;
        }

        /// <summary>
        /// The name a node's mission is known by on the server (matches and leaderboards): the
        /// node's name and, after "__", the mission mode, the number of the challenge picked
        /// (1 for the first), e.g. "Node_Ruins_1__2".
        /// </summary>
        public static string GetMapNameFromNodeDefinition(Node node)
        {
            return node.name + "__" + (Singleton<GameManager>.Instance.SessionData.currentChallengeIndex + 1);
        }

        /// <summary>
        /// True while a level is loaded (its LevelManager exists).
        /// </summary>
        public static bool IsInGameplay()
        {
            return Singleton<LevelManager>.Exists;
        }
    }
}
