using System;

namespace TalviNia.Cross
{
    /// <summary>
    /// Switches for testing, set on the game loader and held by GameManager: skip the tutorial,
    /// unlock the whole campaign, replay the level in a loop, one-button play, rules logging, and
    /// the character whose rule events are logged.
    /// </summary>
    [Serializable]
    public class DebugSettings
    {
        public bool skipTutorial;
        public bool debugUnlockCampaign;
        public bool debugLoopLevel;
        public bool debugOneButtonMode;
        public bool debugRulesLogging;
        public string debugEventsOfCharacter;
    }
}
