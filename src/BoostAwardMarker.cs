using UnityEngine;
using GARLETOR;
using TalviNia;
using System.Collections;
using Utilities;

/// <summary>
/// Only handles the triggering of a boost, not the awarding of the point value.
/// </summary>
public class BoostAwardMarker : LevelObject
{
    /// <summary>
    /// Types of boost that are awardable.
    /// </summary>
    public enum BoostAwardType
    {
        None = 0,
        Rage,
        Grenade,
        HealthPack,
        Currency,
        Performance,
    }
    
    /// <summary>
    /// None and the boost types without a case below still send analytics and show VFX, but they
    /// award nothing.
    /// </summary>
    public BoostAwardType BoostType = BoostAwardType.None;              // Type of boost
    public string pickUpSFXTrigger = "TreasureChest";                   // press SFX trigger
    public GameObject activeVFX;                                        // reference so we can toggle them
    public GameObject pickUpVFX;                                        // reference so we can toggle them
    public int BoostsAwarded = 1;                                       // number by which to increase the boost

    /// <summary>
    /// A squared threshold is compared against sqrMagnitude, so 3 units becomes 9.
    /// </summary>
    private float distance = 3.0f;                   // how close before it triggers
    private float distanceSqr;                                          // calc once in loop
    private CombatData mainPlayerCD;                                    // player we're watching
    private bool _triggered = false;                                    // has this already triggered
    [HideInInspector]
    public float currencyValue = 0.0f;                                  // amount of currency to add
    private Rules.ScoreData scoreTuningData;
    /// <summary>
    /// Changed per type in AwardBoost before the kicker is shown.
    /// </summary>
    private UnityEngine.Color kickerColor = GameConst.Globals.kickerColorDefault; //Default color is grey

    // called by the level manager
    public override void MainPlayerReady(ComponentAccessor mainPlayer)
    {
        // set once.  distance crunching is faster (2pow)
        distanceSqr = distance * distance;

        // cache
        mainPlayerCD = mainPlayer.combatData;
        // MainPlayerReady must run before Update can award anything, because distanceSqr stays 0
        // until then.
        scoreTuningData = Rules.GameTuningData.Get().scoreData;
    }

    private void Update()
    {
        //no need to activate if the code isn't even running (always use using when using benchmark.start)
        using (Benchmark.Start("BoostAwardMarker:Update"))
        {
            // disabled? get out
            if (!_triggered && Singleton<LevelManager>.Exists)
            {
                // go through all the players
                for (int i = 0; i < Singleton<LevelManager>.Instance.Players.Count; i++)
                {
                    // what is the distance between this boost and the player?
                    float distanceFromThis = (Singleton<LevelManager>.Instance.Players[i].go.transform.position - transform.position).sqrMagnitude;

                    // player triggers it?
                    if (distanceFromThis <= distanceSqr)
                    {
                        // give the boost
                        AwardBoost();

                        // The flag is set at once so the marker awards only one time, even during
                        // the 0.5 second VFX delay.
                        _triggered = true;

                        // get out of loop, we're done
                        break;
                    }
                }
            }
        }
    }

    // give the player a boost
    private void AwardBoost()
    {
        //no need to activate if the code isn't even running (always use using when using benchmark.start)
        using (Benchmark.Start("BoostAwardMarker:AwardBoost"))
        {
            string locstring = "";
            
            SessionData.LevelResultsData data = Singleton<GameManager>.Instance.SessionData.levelResultsData;
            LevelPickup levelpickup = new LevelPickup();
            levelpickup.type = ReflectionCache.Instance.EnumToString<BoostAwardType>(BoostType);
            levelpickup.value = 0.0f;
            levelpickup.quantity = 1;

            // choose which type of boost to award
            switch (BoostType)
            {   
                case BoostAwardType.Currency:
                    GameplayStatTracker gameplay_stats = Singleton<LevelManager>.Instance.MainPlayer.go.GetComponent<GameplayStatTracker>();

                    // LootValuePercent is a percentage bonus. For example, 100 base at 25 percent
                    // gives 125.
                    float silverFound = (currencyValue + (currencyValue * mainPlayerCD.rulesMixin.GetModifier(Rules.ModifierType.LootValuePercent) * 0.01f));

                    gameplay_stats.LevelGainedCurrency = gameplay_stats.LevelGainedCurrency + silverFound;
                    // The score is scaled separately from the currency, using the tuning
                    // multiplier and the player's performance multiplier.
                    gameplay_stats.silverPickupScore = gameplay_stats.silverPickupScore + (silverFound * scoreTuningData.silverPickupMultiplier * mainPlayerCD.PerfScoreMultiplier);
                    locstring = LocManager.Instance.GetLocString("currencySilver");
                    // The amount shown is truncated, so 12.9 displays as "+12".
                    locstring = string.Format("+{0} {1}", (int)(silverFound), locstring);
                    kickerColor = GameConst.Globals.kickerCurrencyColor; 

                    // set value of powerup for analytics server
                    levelpickup.value = silverFound;
                    break;
                case BoostAwardType.Performance:
                    mainPlayerCD.UpdatePerformanceValue(CombatData.PerformanceEvent.Pickup, BoostsAwarded);
                    locstring = LocManager.Instance.GetLocString("performanceBoost_id");
                    kickerColor = GameConst.Globals.kickerEnrageColor;
                    break;
            }

            // update the UI feedback
            if (!string.IsNullOrEmpty(locstring))
            {
                // The kicker only appears for types that set a string.
                UnityEngine.Vector3 uiPos = WorldObjectHelpers.ConvertWorldPosToUIPos(transform.position);
                TextKickerGroup.Instance.AddKicker(uiPos, 1.07f, locstring, kickerColor);
            }

            //run onboarding pickup challenge
            if (Singleton<OnboardingManager>.Exists)
                Singleton<OnboardingManager>.Instance.RunRuleEventOnChallenges(BoostType.ToString() + "Boost");

            // send analytics event
            Singleton<EventBus>.Instance.Send(new OnPickupAwardedEvent() { pickup = levelpickup });

            // disable itself
            StartCoroutine(PickupVFXAndDisable(0.5f));
        }
    }


    // enables and disables various effects then the object
    IEnumerator PickupVFXAndDisable(float waitTime)
    {
        // change the vfx
        activeVFX.SetActive(false);
        pickUpVFX.SetActive(true);

        //trigger vfx
        Rules.SFXTrigger SFXSettings = Rules.RulesManager.Instance().GetByName<Rules.SFXTrigger>(pickUpSFXTrigger, true);
        if(SFXSettings != null)
        {
            Audio.AudioManager.Instance.QueueSFX(SFXSettings, Singleton<LevelManager>.Instance.MainPlayer.go.transform, null, SFXSettings.sfxAlterList);
        }

        // wait some amount of time before becoming disabled.  pause for vfx to play out
        yield return new WaitForSeconds(waitTime);

        // disable game object, work is done
        gameObject.SetActive(false);
    }
}
