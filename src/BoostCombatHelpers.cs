/*
 * Triggers the grenade, rage and health-pack boosts, and counts how many of a given boost the
 * player holds. Each trigger finds the boost's BoostDescription by name in RulesManager. It then
 * runs that boost's rule list, with the main player's game object as the source. A trigger only
 * acts while a LevelManager exists.
 */
using Rules;
using TalviNia;
using online.common;

class BoostCombatHelpers
{
    public static float grenadeCooldownTime = 0.0f;
    public static float grenadeCooldown = 1.0f;

    public static void TriggerGrenadeBoost()
    {
        // Without a loaded level there is no main player to act as the rule source, so the call
        // does nothing.
        if (Singleton<LevelManager>.Exists)
        {
            BoostDescription grenadeBoostDescription = RulesManager.Instance().GetByName<BoostDescription>("grenade", true);
            // The main player's game object is passed as the source of the boost's rule events.
            grenadeBoostDescription.ruleList.ExecuteEventFromSource("", Singleton<LevelManager>.Instance.MainPlayer.go);
        }
    }

    public static void TriggerRageBoost()
    {
        if (Singleton<LevelManager>.Exists)
        {
            BoostDescription rageBoostDescription = RulesManager.Instance().GetByName<BoostDescription>("rage", true);
            rageBoostDescription.ruleList.ExecuteEventFromSource("", Singleton<LevelManager>.Instance.MainPlayer.go);
        }
    }

    public static void TriggerHealthPackBoost()
    {
        if (Singleton<LevelManager>.Exists)
        {
            BoostDescription healthPackDescription = RulesManager.Instance().GetByName<BoostDescription>("healthPack", true);
            healthPackDescription.ruleList.ExecuteEventFromSource("", Singleton<LevelManager>.Instance.MainPlayer.go);
        }
    }

    //Helper function to see how many boosts we have.  Can be called in a client or server
    //environment.
    public static int GetNumInGameBoosts(CombatData cd, string boostKey)
    {
        using (Benchmark.Start("BoostCombatHelpers:GetNumInGameBoosts"))
        {
            // A null key returns zero before any lookup, whether or not a level is loaded.
            if (boostKey == null)
            {
                return 0;
            }

            // Inside a level, the count comes from the level's playerBoosts tally. Outside one, it
            // falls through to the online client's quantity for the active character.
            if (Singleton<LevelManager>.Exists)
            {
                ObfuscatedInt boostCount = (ObfuscatedInt)0;
                BoostDescription boostDescription = RulesManager.instance.GetByName<BoostDescription>(boostKey, true);

                // The tally is keyed by the description's id, not by the boostKey string.
                Singleton<LevelManager>.Instance.playerBoosts.TryGetValue(boostDescription.id, out boostCount);
                return (int)boostCount;
            } 

            //if we're not in a level, grab the count from the online manager.
            return CarnageOnlineManager.Instance.Client.GetActiveCharacterBoostQuantity(boostKey);
        }
    }
}
