/*
 * Reports player activity to Leanplum. Screen changes advance the Leanplum state, gameplay and
 * economy hooks send named events, and SetUserAttributes pushes a snapshot of account, quest,
 * fireteam and currency figures as user attributes. Every public entry point is static and reads
 * live state from CarnageOnlineManager, GameManager and related singletons at call time, so
 * callers only pass what those singletons cannot supply. A single static AnalyticsData holds
 * locally persisted counters: attempts and successes per level, fireteams played, created and
 * succeeded, and the session count. LevelStarted, LevelPlayed and SetUserAttributes update those
 * counters; SetUserAttributes imports them first and AppClose exports them. InitializeAnalytics
 * creates and initializes the LeanplumManager that every other method reaches through
 * LeanplumManager.Instance.
 */
using TalviNia;
using carnage.client;
using carnage.common.services;
using carnage.common.services.carnitemtx;
using carnage.common.services.fireteam;
using carnage.common.services.players;
using TalviNia.Analytics;
using Rules;
using carnage.common.services.carnquest;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// Placed on a scene object so that Awake, OnDestroy and OnApplicationQuit run; all reporting logic
/// lives in static members, so it can be called without a reference to this component.
/// </summary>
public class CarnageLeanplum : MonoBehaviour
{
    //============================
    // Singleton access 
    //============================
    private static AnalyticsData carnageAnalyticsData = new AnalyticsData();

    //============================
    // Static functions
    //============================

    public static AnalyticsData CarnageAnalyticsData()
    {
        // Returns the one shared AnalyticsData instance, created with the class; anyone reading
        // savedData sees the same counters that LevelStarted, LevelPlayed and SetUserAttributes
        // mutate.
        return carnageAnalyticsData;
    }

    //============================
    // MonoBehaviour 
    //============================
    void Awake()
    {
        // Both push and pop run HandleScreenChanged, which reports whatever screen is on top
        // afterwards, so popping back to a screen reports that screen again.
        ScreenManager.Instance.ScreenPushed += HandleScreenChanged;
        ScreenManager.Instance.ScreenPopped += HandleScreenChanged;
        // Any fireteam update re-sends the full attribute set, which is also when
        // SetUserAttributes notices fireteams that have just reached their goal.
        Singleton<EventBus>.Instance.AddListener<OnUpdateFireteam>(OnUpdateFireteam);
    }

    void OnDestroy()
    {
        // Balances the AddListener in Awake so the event bus stops calling this component once it
        // is destroyed.
        Singleton<EventBus>.Instance.RemoveListener<OnUpdateFireteam>(OnUpdateFireteam);
    }

    void OnApplicationQuit()
    {
        // Quitting is the path that sends the Session Stop event and persists the analytics
        // counters through AppClose.
        AppClose();
    }

    void OnUpdateFireteam(object sender, OnUpdateFireteam args)
    {
        SetUserAttributes();
    }

    //============================
    // Static functions
    //============================

    public static void HandleScreenChanged()
    {
        // The top of the stack is read rather than any screen passed in, so the report reflects
        // the screen visible after the push or pop; an empty stack sends nothing.
        UIScreen topScreen = ScreenManager.Instance.GetTopScreen();
        if (topScreen != null)
        {
            LeanplumManager.Instance.AdvanceTo(UnityObjectNameCache.GetName(topScreen));
        }
    }

    /// <summary>
    /// Behaves exactly like the parameterless overload: the screen argument is ignored and the
    /// current top screen is reported instead.
    /// </summary>
    public static void HandleScreenChanged(UIScreen screen)
    {
        UIScreen topScreen = ScreenManager.Instance.GetTopScreen();
        if (topScreen != null)
        {
            LeanplumManager.Instance.AdvanceTo(UnityObjectNameCache.GetName(topScreen));
        }
    }


    //Leanplum Set Attribuites
    public static void SetUserAttributes()
    {
        // Reloads the persisted counters before reading them, then counts this call as a session;
        // because the fireteam handler also calls this method, sessionCount rises on every call,
        // not only once per launch.
        carnageAnalyticsData.ImportSavedData();
        CarnageAnalyticsData().savedData.sessionCount++;

        int numSubQuestsStarted = 0;
        int numSubQuestsComplete = 0;

        // The quest is looked up by the active character's id; when none is returned, all three
        // quest attributes below stay 0.
        CarnTimedQuestDTO lucyQuest = CarnageOnlineManager.Instance.Client.QuestsClient.GetQuest(CarnageOnlineManager.Instance.Client.ActiveCharacter.id);
        if (lucyQuest != null)
        {
            // Example with targets of 3 and progress 0, 2 and 3: the first is skipped, the second
            // counts as in progress and the third as complete, so Quests In Progress is 1, Quests
            // Completed is 1 and Quests Started, their sum, is 2.
            foreach (Quest q in lucyQuest.quest.subQuests)
            {
                // Started counts those in progress; a complete one is counted once, below.
                if (q.progress > 0 && q.progress != q.GetProgressTarget())
                {
                    numSubQuestsStarted++;
                }
                if (q.progress == q.GetProgressTarget())
                {
                    numSubQuestsComplete++;
                }
            }
        }

        // Each active fireteam whose summed progress has reached its goal is reported once. Its id
        // goes into fireteamSucceeded before FireteamCompleted is called, and the ContainsKey
        // check skips it on every later call for as long as the saved data keeps that id.
        if (CarnageOnlineManager.Instance.Client.FireteamClient.activeFireteams != null)
        {
            foreach (FireteamMissionDTO fireteam in CarnageOnlineManager.Instance.Client.FireteamClient.activeFireteams)
            {
                long fireteamTotalProgress = fireteam.GetTotalProgress();
                if (fireteamTotalProgress >= fireteam.goal && !CarnageAnalyticsData().savedData.fireteamSucceeded.ContainsKey(fireteam.fireteamId))
                {
                    CarnageAnalyticsData().savedData.fireteamSucceeded.Add(fireteam.fireteamId, 1);
                    FireteamCompleted(fireteam);
                }
            }
        }

        CarnageClient client = CarnageOnlineManager.Instance.Client;
        // The three fireteam totals count distinct fireteam ids in the saved dictionaries, not the
        // per-id values, so repeat plays of one fireteam do not raise Total Fireteam Missions
        // Played. Retention Cohort is the day bucket of whole days since account creation.
        Dictionary<string, object> attributes = new Dictionary<string, object>() {
            { "Device Type", IsTablet() ? "Tablet" : "Phone" },
            { "Retention Cohort", GetBucketedDayValue(GetRetentionCohort()) },
            { "Social Connection", GetSocialNetwork() },
            { "Player Progression", GetLevelsCompleted() },
            { "Characters Owned",  CarnageOnlineManager.Instance.Client.PlayerClient.player.characters.Length },
            { "Total Levels Played",  GetTotalLevelsPlayed() },
            { "Total Friends", CarnageOnlineManager.Instance.FriendsList.Count },
            { "Item Slots Owned", CarnageOnlineManager.Instance.Client.GetActiveCharacterInventorySize() },
            { "Lucy ID", GameAccountManager.Instance.StoredUserId },
            { "Quests Started", numSubQuestsStarted + numSubQuestsComplete },
            { "Quests Completed", numSubQuestsComplete },
            { "Quests In Progress", numSubQuestsStarted },
            { "Total Fireteam Missions Played", CarnageAnalyticsData().savedData.fireteamPlayed.Count },
            { "Total Fireteam Missions Initiated", CarnageAnalyticsData().savedData.fireteamCreated.Count },
            { "Total Fireteam Missions Succeeded", CarnageAnalyticsData().savedData.fireteamSucceeded.Count },
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
        };


        // Adds one attribute per owned character that has a level progress list, keyed by the
        // character's rules name plus a suffix and valued with its number of level progress
        // entries. Dictionary.Add throws on a repeated key, so these keys must differ from each
        // other and from the fixed keys above, or nothing is sent.
        foreach (var c in CarnageOnlineManager.Instance.Client.PlayerClient.player.characters)
        {
            if (c.levelProgress != null)
            {
                int mmn = c.levelProgress.Count;
                Rules.Object charRules = Rules.RulesManager.Instance().GetByID<Rules.Object>(c.characterType);
                attributes.Add(charRules.name + " Unique Missions", mmn);
            }
        }

        LeanplumManager.Instance.SetUserAttributes(attributes);
    }

    public static void AppLaunch()
    {
        // With no active character the method returns without sending Session Start.
        if (CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter == null)
            return;

        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Dictionary<string, object> attributes = new Dictionary<string, object>() 
        {
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() }
        };

        // Sent with value 0 and an empty info string; the balances travel only as event
        // parameters.
        LeanplumManager.Instance.TrackEvent("Session Start", 0.0, string.Empty, attributes);
    }

    public static void AppClose()
    {
        // With no active character the method returns before both the Session Stop event and the
        // export, so counters changed since the last import are not written on that path.
        if (CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter == null)
            return;

        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Dictionary<string, object> attributes = new Dictionary<string, object>() 
        {
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() }
        };
        LeanplumManager.Instance.TrackEvent("Session Stop", 0.0, string.Empty, attributes);

        // The export comes after the event and writes out the counters as they stand at quit.
        carnageAnalyticsData.ExportSavedData();
    }

    /// <summary>
    /// Called when a mission begins. Sends two Started events with the same attributes, one whose
    /// name includes the mission name and one generic, and bumps the per-level attempt counter that
    /// GetTotalLevelsPlayed sums. First is computed before any counter changes and comes from the
    /// active character's level progress, not from the local counters.
    /// </summary>
    public static void LevelStarted()
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Dictionary<string, object> attributes = new Dictionary<string, object>() 
        {
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },
            { "Asset Bundle Version", CarnageAssetBundleManager.Instance.AssetBundleVersion },           
            { "Level Difficulty", LocManager.Instance.GetEnglishString(GameManager.Instance.SessionData.currentChallenge.locName.id) },
            { "Mission Name", GameManager.Instance.SessionData.currentNode.name },
            { "First", FirstTimeMissionPlayed() ? "yes" : "no" },
        };

        // A missing key starts at 0 so that the increment below leaves a first attempt at 1.
        if (!carnageAnalyticsData.savedData.levelAttemptCount.ContainsKey(GameManager.Instance.SessionData.currentNode.id))
        {
            carnageAnalyticsData.savedData.levelAttemptCount.Add(GameManager.Instance.SessionData.currentNode.id, 0);
        }
        carnageAnalyticsData.savedData.levelAttemptCount[GameManager.Instance.SessionData.currentNode.id]++;

        if(GameManager.Exists && GameManager.Instance.SessionData.currentNode != null)
        {
            // Fireteam runs add the fireteam id and update local state. fireteamCreated gets the
            // id once if this user created the fireteam. fireteamPlayed gets the id on first sight
            // and is incremented on each start. firstPlay tells FireteamStarted whether to also
            // send Fire Team Started.
            if (GameModeManager.Instance.ContainGameModeTag("fireteam"))
            {
                bool creator = false;
                bool firstPlay = false;
                FireteamMissionDTO ft = FireteamManager.Instance.CurrentMission;


                attributes.Add("Fireteam ID", ft.fireteamId.ToString());

                // Creator status comes from comparing the string form of creatorId with the stored
                // user id string, so any difference in formatting counts as not the creator.
                if (ft.creatorId.ToString() == GameAccountManager.Instance.StoredUserId)
                {
                    creator = true;
                    if (!carnageAnalyticsData.savedData.fireteamCreated.ContainsKey(ft.fireteamId))
                    {
                        carnageAnalyticsData.savedData.fireteamCreated.Add(ft.fireteamId, 1);
                    }
                }

                if (!carnageAnalyticsData.savedData.fireteamPlayed.ContainsKey(ft.fireteamId))
                {
                    firstPlay = true;
                    carnageAnalyticsData.savedData.fireteamPlayed.Add(ft.fireteamId, 0);
                }
                carnageAnalyticsData.savedData.fireteamPlayed[ft.fireteamId]++;
                FireteamStarted(ft, creator, firstPlay);
            }     
        }

        // Both events carry value 1; the mission name is part of the first event's name, so each
        // mission gets its own event name alongside the shared one.
        LeanplumManager.Instance.TrackEvent("Mission " + GameManager.Instance.SessionData.currentNode.name + " Started", 1, string.Empty, attributes);
        LeanplumManager.Instance.TrackEvent("Mission Started", 1, string.Empty, attributes);
    }

    /// <summary>
    /// Sends the Ended events for the current mission with value 1 when resultsData marks the level
    /// completed and 0 otherwise. It also sends a Fire Team Mission End event when the game mode
    /// carries the fireteam tag. result, gameMode and wasFirstWin go into the attributes as given.
    /// Without a GameManager or a current node, nothing is sent or counted.
    /// </summary>
    public static void LevelPlayed(string result, string gameMode, int score = 0, bool wasFirstWin = false)
    {
        if (!GameManager.Exists || GameManager.Instance.SessionData.currentNode == null)
            return;

        SessionData.LevelResultsData resultsData = GameManager.Instance.SessionData.levelResultsData;
        int ln = GameManager.Instance.SessionData.currentNode.id;
        int ldn = GameManager.Instance.SessionData.currentMission.id;
        int cdi = GameManager.Instance.SessionData.currentChallengeIndex;
        LevelProgress levelProgress = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.GetLevelProgressForID(ln);
        int numStars = levelProgress.GetNumStarEntries();
        double isSuccessful = 0;
        int starsEarned = 0;

        // Only completions are counted. levelSuccessCount gains the node id on its first success
        // and is incremented after, and GetLevelsCompleted reports how many distinct node ids it
        // holds. Stars stay 0 on failure.
        if (resultsData.isLevelCompleted)
        {
            isSuccessful = 1;
            starsEarned = resultsData.levelStars;
            if(!carnageAnalyticsData.savedData.levelSuccessCount.ContainsKey(GameManager.Instance.SessionData.currentNode.id))
            {
                carnageAnalyticsData.savedData.levelSuccessCount.Add(GameManager.Instance.SessionData.currentNode.id, 0);
            }
            carnageAnalyticsData.savedData.levelSuccessCount[GameManager.Instance.SessionData.currentNode.id]++;
        }

        CarnageClient client = CarnageOnlineManager.Instance.Client;

        // Attempt Number is this run's death count plus one, so a run with 2 deaths reports 3.
        Dictionary<string, object> attributes = new Dictionary<string, object>() 
        {
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },       
            { "Framerate", (int)LevelQAStats.Instance.GetAverageFPS() },
            { "Asset Bundle Version", CarnageAssetBundleManager.Instance.AssetBundleVersion },           
            { "Level Difficulty", LocManager.Instance.GetEnglishString(GameManager.Instance.SessionData.currentChallenge.locName.id) },   
            { "Attempt Number", GameManager.Instance.SessionData.levelResultsData.deathCount + 1 },    
            { "First", wasFirstWin ? "yes" : "no" },
            { "Respawn Count", resultsData.respawnCount},      
            { "Result", result},  
            { "Mission Name", GameManager.Instance.SessionData.currentNode.name },           
            { "Game Mode", gameMode },       
            { "Stars", starsEarned },           
        };

        // A zero or negative score leaves the Score key out instead of sending 0.
        if (score > 0)
            attributes.Add("Score", score);

        // fireteamPlayed is incremented here as well as in LevelStarted. Total Fireteam Missions
        // Played uses only the number of ids, so this raises it only when LevelStarted had not
        // already added the id.
        if (GameModeManager.Instance.ContainGameModeTag("fireteam"))
        {
            bool creator = false;
            FireteamMissionDTO ft = FireteamManager.Instance.CurrentMission;
            if (ft.creatorId.ToString() == GameAccountManager.Instance.StoredUserId)
                creator = true;

            attributes.Add("Is Creator", creator ? "yes" : "no");
            attributes.Add("Fireteam ID", ft.fireteamId.ToString());
            if (!carnageAnalyticsData.savedData.fireteamPlayed.ContainsKey(ft.fireteamId))
            {
                carnageAnalyticsData.savedData.fireteamPlayed.Add(ft.fireteamId, 0);
            }
            carnageAnalyticsData.savedData.fireteamPlayed[ft.fireteamId]++;

            // This extra event goes out before the two Ended events, using the same attributes
            // with the fireteam keys added.
            LeanplumManager.Instance.TrackEvent("Fire Team Mission End", isSuccessful, string.Empty, attributes);
        }

        LeanplumManager.Instance.TrackEvent("Mission " + GameManager.Instance.SessionData.currentNode.name + " Ended", isSuccessful, string.Empty, attributes);
        LeanplumManager.Instance.TrackEvent("Mission Ended", isSuccessful, string.Empty, attributes);
    }

    /// <summary>
    /// Sends a Reward event whose value is the reward's own calculated value and whose info string
    /// is the source. The type label comes from GetRewardTypeName, so unmapped types are sent under
    /// their enum name.
    /// </summary>
    public static void RewardEvent(Reward reward, string subType, string rulesName, string source)
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Dictionary<string, object> attributes = new Dictionary<string, object>()
        {
            { "Type", GetRewardTypeName(reward.type) },
            { "Sub Type", subType },
            { "Rarity", reward.GetRarity() },
            { "Rules Name", rulesName},
            { "Level", reward.level },
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },
            { "Character", client.ActiveCharacterName },
            { "Character Level", client.ActiveCharacterLevel },
        };
        LeanplumManager.Instance.TrackEvent("Reward", reward.CalculateValue(), source, attributes);
    }

    /// <summary>
    /// Currency rewards use the same Reward event and key set as RewardEvent, with fixed values for
    /// Rarity and Rules Name and the passed float as the event value.
    /// </summary>
    public static void RewardCurrencyEvent(GameConst.Currency currencyType, float value, int level, string source)
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Dictionary<string, object> attributes = new Dictionary<string, object>()
        {
            { "Type", GetCurrencyName(currencyType) },
            { "Sub Type", "Currency" },
            { "Rarity", 0 },
            { "Rules Name", "none"},
            { "Level", level },
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },
            { "Character", client.ActiveCharacterName },
            { "Character Level", client.ActiveCharacterLevel },
        };
        LeanplumManager.Instance.TrackEvent("Reward", value, source, attributes);
    }

    /// <summary>
    /// Covers wargear bought with currency. The slot is read from the first entry of wargear.slots,
    /// so that array needs at least one entry. VirtualCurrencyLog sends the event.
    /// </summary>
    public static void VirtualCurrencyEvent(Wargear wargear, GameConst.Currency currencyType, float amount, int level, string source)
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Dictionary<string, object> attributes = new Dictionary<string, object>()
        {
            { "Currency", GetCurrencyName(currencyType) },
            { "Type", "Wargear" },
            { "Sub Type", wargear.archetype },
            { "Rarity", wargear.rarity },
            { "Rules Name", wargear.name },
            { "Slot", wargear.slots[0].slot },
            { "Level", level },
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },
            { "Character", client.ActiveCharacterName },
            { "Character Level", client.ActiveCharacterLevel },
        };
        VirtualCurrencyLog(amount, source, attributes);
    }

    /// <summary>
    /// Derives price and currency from the wargear: social price first, then loot price, then
    /// premium price as the fallback. Example: socialprice 0 and lootprice 200 give 200 in Silver;
    /// socialprice 50 gives 50 in Blood Ore whatever the loot price; both 0 give premiumprice in
    /// Gold, even if that is also 0.
    /// </summary>
    public static void VirtualCurrencyPurchaseRewardEvent(Wargear wargear, string source)
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;

        float amount = wargear.premiumprice;
        GameConst.Currency currencyType = GameConst.Currency.Hard;

        if (wargear.socialprice > 0)
        {
            amount = wargear.socialprice;
            currencyType = GameConst.Currency.Social;
        }
        else if (wargear.lootprice > 0)
        {
            amount = wargear.lootprice;
            currencyType = GameConst.Currency.Soft;
        }

        Dictionary<string, object> attributes = new Dictionary<string, object>()
        {
            { "Currency", GetCurrencyName(currencyType) },
            { "Type", "Supply Cache" },
            { "Sub Type", wargear.locName.text },
            { "Rarity", wargear.rarity },
            { "Rules Name", wargear.name },
            { "Slot", "none" },
            { "Level", 0 },
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },
            { "Character", client.ActiveCharacterName },
            { "Character Level", client.ActiveCharacterLevel },
        };
        VirtualCurrencyLog(amount, source, attributes);
    }

    /// <summary>
    /// Covers a character purchase. The wargear record supplies name, rarity and localized text,
    /// and Level is fixed at 1.
    /// </summary>
    public static void VirtualCurrencyCharacterEvent(Wargear wargear, GameConst.Currency currencyType, float amount, string source)
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Dictionary<string, object> attributes = new Dictionary<string, object>()
        {
            { "Currency", GetCurrencyName(currencyType) },
            { "Type", "Character" },
            { "Sub Type", wargear.locName.text },
            { "Rarity", wargear.rarity },
            { "Rules Name", wargear.name },
            { "Slot", "none" },
            { "Level", 1 },
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },
            { "Character", client.ActiveCharacterName },
            { "Character Level", client.ActiveCharacterLevel },
        };
        VirtualCurrencyLog(amount, source, attributes);
    }

  
    /// <summary>
    /// The source doubles as Type and the mission difficulty as Sub Type, keeping the same key set
    /// as the other spend events.
    /// </summary>
    public static void VirtualCurrencyRespawnEvent(GameConst.Currency currencyType, float amount, string source, int missionLevel, string missionDifficulty)
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Dictionary<string, object> attributes = new Dictionary<string, object>()
        {
            { "Currency", GetCurrencyName(currencyType) },
            { "Type", source },
            { "Sub Type", missionDifficulty },
            { "Rarity", 0 },
            { "Rules Name", "none"},
            { "Slot", "none" },
            { "Level", missionLevel },
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },
            { "Character", client.ActiveCharacterName },
            { "Character Level", client.ActiveCharacterLevel },
        };
        VirtualCurrencyLog(amount, source, attributes);
    }

    /// <summary>
    /// Level carries the expansion count rather than a character or item level; source fills both
    /// Type and Sub Type.
    /// </summary>
    public static void VirtualCurrencyExpandInventoryEvent(GameConst.Currency currencyType, float amount, string source, int numExpansion)
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Dictionary<string, object> attributes = new Dictionary<string, object>()
        {
            { "Currency", GetCurrencyName(currencyType) },
            { "Type", source },
            { "Sub Type", source },
            { "Rarity", 0 },
            { "Rules Name", "none"},
            { "Slot", "none" },
            { "Level", numExpansion },
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },
            { "Character", client.ActiveCharacterName },
            { "Character Level", client.ActiveCharacterLevel },
        };
        VirtualCurrencyLog(amount, source, attributes);
    }

    /// <summary>
    /// Covers a generic spend with no item behind it; every item key gets a fixed value.
    /// </summary>
    public static void VirtualCurrencyEvent(GameConst.Currency currencyType, float amount, string source)
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Dictionary<string, object> attributes = new Dictionary<string, object>()
        {
            { "Currency", GetCurrencyName(currencyType) },
            { "Type", source },
            { "Sub Type", "none" },
            { "Rarity", 0 },
            { "Rules Name", "none"},
            { "Slot", "none" },
            { "Level", 0 },
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },
            { "Character", client.ActiveCharacterName },
            { "Character Level", client.ActiveCharacterLevel },
        };
        VirtualCurrencyLog(amount, source, attributes);
    }

    /// <summary>
    /// Every Virtual Currency Spend event goes through here. It adds the active character's number
    /// of level progress entries as Unique Missions (0 with no character or no progress list), then
    /// sends amount as the event value and source as the info string. It writes into the caller's
    /// dictionary, which must not already hold Unique Missions or Add throws.
    /// </summary>
    public static void VirtualCurrencyLog(float amount, string source, Dictionary<string, object> payload)
    {
        int numQuestsStarted = 0;
        carnage.common.services.players.Character ch = CarnageOnlineManager.Instance.Client.ActiveCharacter;
        if (ch != null && ch.levelProgress != null)
        {
            numQuestsStarted = ch.levelProgress.Count;
        }

        payload.Add("Unique Missions", numQuestsStarted);
        LeanplumManager.Instance.TrackEvent("Virtual Currency Spend", amount, source, payload);
    }
    /// <summary>
    /// Sends two events for one scrap: Scrap with the wargear details, then a Reward with source
    /// Scrap for the same amount. The Reward attributes always name Silver as the type, whatever
    /// currencyType was passed. Both dictionaries read balances at call time, so they carry the
    /// same figures.
    /// </summary>
    public static void ScrapEvent(Wargear wargear, GameConst.Currency currencyType, float amount, int level, string source)
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Dictionary<string, object> attributes = new Dictionary<string, object>()
        {
            { "Currency", GetCurrencyName(currencyType) },
            { "Type", "Wargear" },
            { "Sub Type", wargear.archetype },
            { "Rarity", wargear.rarity },
            { "Rules Name", wargear.name },
            { "Slot", wargear.slots[0].slot },
            { "Level", level },
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },
            { "Character", client.ActiveCharacterName },
            { "Character Level", client.ActiveCharacterLevel },
        };
        LeanplumManager.Instance.TrackEvent("Scrap", amount, source, attributes);

        Dictionary<string, object> Rewardattributes = new Dictionary<string, object>()
        {
            { "Type", "Silver" },
            { "Sub Type", "Currency" },
            { "Rarity", wargear.rarity },
            { "Rules Name", wargear.name},
            { "Level", level },
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },
            { "Character", client.ActiveCharacterName },
            { "Character Level", client.ActiveCharacterLevel },
        };
        LeanplumManager.Instance.TrackEvent("Reward", amount, "Scrap", Rewardattributes);
    }

    /// <summary>
    /// The price goes out as the event value, and the SKU as both the info string and an attribute.
    /// </summary>
    public static void RealMoneyPurchase(string sku, float priceInUSD)
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Dictionary<string, object> attributes = new Dictionary<string, object>()
        {
            { "SKU", sku },
            { "Silver Balance", client.GetCurrencyCount(GameConst.Currency.Soft) },
            { "Gold Balance", client.GetCurrencyCount(GameConst.Currency.Hard) },
            { "Blood Ore Balance", client.GetCurrencyCount(GameConst.Currency.Social) },
            { "Stamina Balance", GetStaminaBalance() },
        };
        LeanplumManager.Instance.TrackEvent("Real Money Purchase", priceInUSD, sku, attributes);
    }

    /// <summary>
    /// Onboarding steps are sent under the caller's event name with value 0 and no attributes.
    /// </summary>
    public static void OnboardingEvent(string name)
    {
        LeanplumManager.Instance.TrackEvent(name, 0, string.Empty, null);
    }

    /// <summary>
    /// Called from LevelStarted after the local counters are updated. Fire Team Started is sent
    /// only on this device's first play of the fireteam; Fire Team Mission Started is sent on every
    /// start. Modifiers are joined with commas, so an empty list sends an empty string.
    /// </summary>
    static public void FireteamStarted(FireteamMissionDTO dto, bool creator, bool firstPlay)
    {
        Dictionary<string, object> attributes = new Dictionary<string, object>() 
        {
            { "Fireteam ID", dto.fireteamId.ToString() },
            { "Mission Name", GameManager.Instance.SessionData.currentNode.name},
            { "Is Creator", creator ? "yes" : "no" },
            { "Modifiers", String.Join(",", dto.modifiers) },
        };

        if (firstPlay)
        {
            LeanplumManager.Instance.TrackEvent("Fire Team Started", 0, string.Empty, attributes);
        }

        LeanplumManager.Instance.TrackEvent("Fire Team Mission Started", 0, string.Empty, attributes);
    }

    /// <summary>
    /// Counts members whose progress entry is above zero, both in total and by distinct user id.
    /// Example: entries for A with 5, B with 0 and A again with 3 give Total Participants 2 and
    /// Unique Participants 1. The mission name comes from the rules node for mapId rather than the
    /// current session, because SetUserAttributes calls this outside any mission.
    /// </summary>
    static public void FireteamCompleted(FireteamMissionDTO dto)
    {
        int numTotalParticipants = 0;
        int numUniqueParticipants = 0;

        common.x.XHashSet<long> uniqueNames = new common.x.XHashSet<long>(5);


        for (int i = 0; i < dto.members.Length; i++)
        {
            if (dto.GetProgress(i) > 0)
            {
                numTotalParticipants++;
                FireteamMemberDTO member = dto.members[i];
                if (!uniqueNames.Contains(member.userId))
                {
                    numUniqueParticipants++;
                    uniqueNames.Add(member.userId);
                }
            }
        }

        bool creator = false;
        if (dto.creatorId.ToString() == GameAccountManager.Instance.StoredUserId)
            creator = true;

        Dictionary<string, object> attributes = new Dictionary<string, object>() 
        {
            { "Fireteam ID", dto.fireteamId.ToString() },
            { "Mission Name", RulesManager.Instance().GetByID<Node>(dto.mapId).name },
            { "Modifiers", String.Join(",", dto.modifiers) },
            { "Is Creator", creator ? "yes" : "no" }, 
            { "Total Participants", numTotalParticipants},
            { "Unique Participants", numUniqueParticipants},
        };

        LeanplumManager.Instance.TrackEvent("Fire Team Completed", 0, string.Empty, attributes);
    }

    static public void ReportInventoryCommands(List<InventoryCommandDTO> commands)
    {
    }

    //=====================================
    // Friends List
    //=====================================
    static public void FriendScreenOpened()
    {
        LeanplumManager.Instance.TrackEvent("Friend Screen Opened", 0, string.Empty, null);
    }

    static public void FriendSearchClicked()
    {
        LeanplumManager.Instance.TrackEvent("Friend Search Clicked", 0, string.Empty, null);
    }

    static public void FriendFacebookInviteClicked()
    {
        LeanplumManager.Instance.TrackEvent("Friend Facebook Invite Clicked", 0, string.Empty, null);
    }


    //============================
    // Attribute helpers
    //============================
    static private bool IsTablet()
    {
        // Asks Android's TelephonyManager for the phone type through JNI. A device with no
        // telephony service, or one reporting PHONE_TYPE_NONE (0), counts as a tablet; anything
        // with a radio type counts as a phone.
        int indexPhoneType = 0;
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");
        AndroidJavaObject telephonMngr = context.Call<AndroidJavaObject>("getSystemService", new object[1] { "phone" });
        if (telephonMngr != null)
        {
            indexPhoneType = telephonMngr.Call<int>("getPhoneType");
        }
        if (indexPhoneType == 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Lists every connected network in a fixed order, joined with "and": Facebook plus Game Center
    /// gives "Facebook and Game Center", and no connections give "None".
    /// </summary>
    static private string GetSocialNetwork()
    {
        string result = string.Empty;
        if (BentoSocial.IsLoggedIn(BentoSocial.WrapperType.Facebook))
        {
            result += "Facebook";
        }

        if (BentoSocial.IsLoggedIn(BentoSocial.WrapperType.GooglePlay))
        {
            if (!string.IsNullOrEmpty(result))
            {
                result += " and ";
            }
            result += "Google Play";
        }

        if (BentoSocial.IsLoggedIn(BentoSocial.WrapperType.GameCenter))
        {
            if (!string.IsNullOrEmpty(result))
            {
                result += " and ";
            }
            result += "Game Center";
        }

        if (string.IsNullOrEmpty(result))
        {
            result = "None";
        }

        return result;
    }

    /// <summary>
    /// Gives the number of distinct levels with at least one recorded success, not the total of
    /// successes; 0 when no saved data is loaded.
    /// </summary>
    static private int GetLevelsCompleted()
    {
        int result = 0;
        if (carnageAnalyticsData.savedData != null)
        {
            result = carnageAnalyticsData.savedData.levelSuccessCount.Count;
        }

        return result;
    }

    /// <summary>
    /// Sums attempt counts over all levels, so three tries at one level and one at another give 4.
    /// </summary>
    static private int GetTotalLevelsPlayed()
    {
        int result = 0;

        if (carnageAnalyticsData.savedData != null)
        {
            result = carnageAnalyticsData.savedData.levelAttemptCount.Sum(c => c.Value);
        }

        return result;
    }

    /// <summary>
    /// Gives whole days between the local current time and account creation; TimeSpan.Days
    /// truncates, so 47 hours gives 1.
    /// </summary>
    static private int GetRetentionCohort()
    {
        return (System.DateTime.Now - GameManager.Instance.SavedData.PersistentPlayerData.accountCreationDate).Days;
    }


    /// <summary>
    /// Buckets a count into a label: widths of 10 below 100, 100 below 1000, 250 below 10000 and
    /// 1000 above. Examples: 57 gives "50 - 59", 347 gives "300 - 399", 2600 gives "2500 - 2749",
    /// 12345 gives "12000 - 12999". Zero or negative gives "0".
    /// </summary>
    static private string GetBucketedValue(int value)
    {
        string numGivenValue = string.Empty;
        int bucketValue = 0;

        if (value <= 0)
        {
            numGivenValue = "0";
        }
        else if (value < 100)
        {
            bucketValue = value / 10;
            bucketValue *= 10;
            numGivenValue = bucketValue.ToString() + " - " + (bucketValue + 9).ToString();
        }
        else if (value < 1000)
        {
            bucketValue = value / 100;
            bucketValue *= 100;
            numGivenValue = bucketValue.ToString() + " - " + (bucketValue + 99).ToString();
        }
        else if (value < 10000)
        {
            bucketValue = value / 250;
            bucketValue *= 250;
            numGivenValue = bucketValue.ToString() + " - " + (bucketValue + 249).ToString();
        }
        else
        {
            bucketValue = value / 1000;
            bucketValue *= 1000;
            numGivenValue = bucketValue.ToString() + " - " + (bucketValue + 999).ToString();
        }
        return numGivenValue;
    }

    /// <summary>
    /// Turns a count of seconds into a ten-second window within its minute. Example: 125 is 2
    /// minutes 5 seconds, the 5 rounds down to 0, giving "2:00 - 2:09".
    /// </summary>
    static private string GetBucketedTimeValue(int time)
    {
        string numGivenTime = string.Empty;
        int minutes, seconds;

        minutes = time / 60;
        seconds = time % 60;
        seconds /= 10;
        seconds *= 10;
        numGivenTime = minutes.ToString() + ":" + seconds.ToString("D2") + " - " + minutes.ToString() + ":" + (seconds + 9).ToString("D2");

        return numGivenTime;
    }

    /// <summary>
    /// Labels a day count. Days 0 to 7 and the milestones 14, 30, 60 and 120 get their own label;
    /// the gaps between them get ranges. Examples: 3 gives "Day 3", 20 gives "Day 15 - 29", 121
    /// gives "Day 120+". A negative count falls in the first branch and prints as it is.
    /// </summary>
    static private string GetBucketedDayValue(int day)
    {
        string dayresult = string.Empty;

        if (day <= 7)
        {
            dayresult = "Day " + day;
        }
        else if (day > 7 && day < 14)
        {
            dayresult = "Day 8 - 13";
        }
        else if (day == 14)
        {
            dayresult = "Day 14";
        }
        else if (day > 14 && day < 30)
        {
            dayresult = "Day 15 - 29";
        }
        else if (day == 30)
        {
            dayresult = "Day 30";
        }
        else if (day > 30 && day < 60)
        {
            dayresult = "Day 31 - 59";
        }
        else if (day == 60)
        {
            dayresult = "Day 60";
        }
        else if (day > 60 && day < 120)
        {
            dayresult = "Day 61 - 119";
        }
        else if (day == 120)
        {
            dayresult = "Day 120";
        }
        else
        {
            dayresult = "Day 120+";
        }
        return dayresult;
    }

    /// <summary>
    /// Uses five-point buckets; 1 to 4 round down to 0, which is labelled apart from a true 0.
    /// Examples: 3 gives "1% - 4%", 37 gives "35% - 39%".
    /// </summary>
    static private string GetBucketedPercentValue(int percentage)
    {
        string numGivenValue = string.Empty;

        if (percentage == 0)
        {
            numGivenValue = "0%";
        }
        else
        {
            percentage /= 5;
            percentage *= 5;
            if (percentage == 0)
            {
                numGivenValue = "1% - 4%";
            }
            else
            {
                numGivenValue = (percentage).ToString() + "% - " + (percentage + 4).ToString() + "%";
            }
        }

        return numGivenValue;
    }

    /// <summary>
    /// Labels a dollar amount: one bucket below 1, per whole dollar up to and including 10, per ten
    /// dollars above that. Examples: 0.5 gives "$0.01 - $0.99", 4.99 gives "$4.00 - $4.99", 10
    /// gives "$10.00 - $10.99", 23.5 gives "$20.00 - $29.99".
    /// </summary>
    static private string GetBucketedDollarValue(float value)
    {
        string moneyRange = string.Empty;
        if (value == 0.0f)
        {
            moneyRange = "$0.00";
        }
        else if (value < 1f)
        {
            moneyRange = "$0.01 - $0.99";
        }
        else if (value <= 10f)
        {
            int bucketedValue = (int)(value);
            moneyRange = "$" + bucketedValue + ".00 - $" + bucketedValue + ".99";
        }
        else
        {
            int bucketedValue = (int)(value) / 10;
            bucketedValue *= 10;
            moneyRange = "$" + bucketedValue.ToString() + ".00 - $" + (bucketedValue + 9).ToString() + ".99";
        }

        return moneyRange;
    }

    /// <summary>
    /// Reads the active character's stamina, which is included in most event payloads here.
    /// </summary>
    public static int GetStaminaBalance()
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        return client.GetActiveCharacterStaminaQuantity();
    }

    /// <summary>
    /// Free variants share the name of the matching currency. Any other value logs an error and
    /// falls through to UNDEFINED, so the event is still sent.
    /// </summary>
    public static string GetCurrencyName(GameConst.Currency currencyType)
    {
        switch (currencyType)
        {
            case GameConst.Currency.Soft:
            case GameConst.Currency.FreeSoft:
                return "Silver";
            case GameConst.Currency.Social:
            case GameConst.Currency.FreeSocial:
                return "Blood Ore";
            case GameConst.Currency.Hard:
                return "Gold";
            case GameConst.Currency.DailyReroll:
                return "Free Daily-Reroll";
            case GameConst.Currency.Stamina:
                return "Stamina";
            default:
                GARLETORDebug.LogError("CarnageLeanPlum.GetCurrencyName received a bad currency type! This is unexpected, please investigate: " + currencyType.ToString());
                break;
        }
        return "UNDEFINED";
    }

    /// <summary>
    /// Unmapped types log an error and are returned under the enum's own name.
    /// </summary>
    public static string GetRewardTypeName(RewardType rewardType)
    {
        switch (rewardType)
        {
            case RewardType.BLOODORE:
                return "Blood Ore";
            case RewardType.BOOST:
                return "Boost";
            case RewardType.CHARACTER:
                return "Character";
            case RewardType.EXPERIENCE:
                return "Experience";
            case RewardType.GOLD:
                return "Gold";
            case RewardType.GOLDCLEAR:
                return "Gold Cleared";
            case RewardType.RANDOM:
                return "Random";
            case RewardType.SILVER:
                return "Silver";
            case RewardType.STAMINA:
                return "Stamina";
            case RewardType.SUPPLYCACHE:
                return "Supply Cache";
            case RewardType.UNLOCK:
                return "Unlock";
            case RewardType.WARGEAR:
                return "Wargear";
            default:
                string rewardStr = rewardType.ToString();
                GARLETORDebug.LogError("CarnageLeanplum.GetRewardType received an unhandled reward type - please add: " + rewardStr);
                break;

        }
        return rewardType.ToString();
    }

    /// <summary>
    /// Returns true when none of the active character's level progress entries matches the current
    /// node id. A null progress list counts as empty. A missing active character logs an error and
    /// also yields true.
    /// </summary>
    private static bool FirstTimeMissionPlayed()
    {
        bool firstTimePlayed = true;

        if (CarnageOnlineManager.Instance.Client.ActiveCharacter != null)
        {

            carnage.common.services.players.Character ch = CarnageOnlineManager.Instance.Client.ActiveCharacter;
            foreach (LevelProgress lp in ch.levelProgress ?? new List<LevelProgress>())
            {
                if (lp.levelID == GameManager.Instance.SessionData.currentNodeID)
                {
                    firstTimePlayed = false;
                    break;
                }
            }
        }
        else
        {
            GARLETORDebug.LogError("CarnageLeanplum::FirstTimeMissionPlayed - Oh Zeus, why is lucyActiveCharacter null?");
        }
        return firstTimePlayed;
    }

    /// <summary>
    /// Creates the manager and marks it DontDestroyOnLoad so it survives scene loads. Both
    /// variables are added before Initialize runs with the production key and the app version.
    /// Screen handlers are attached here as well as in Awake.
    /// </summary>
    public static void InitializeAnalytics()
    {
        LeanplumManager.Create();
        DontDestroyOnLoad(LeanplumManager.Instance);

        LeanplumManager.Instance.AddVariable<string>("store.TabbedStoreCatalogs", "iap,supplyCaches,bloodOreCaches");
        LeanplumManager.Instance.AddVariable<string>("StartFTUEWithGameplay", "true");

        LeanplumManager.Instance.Initialize(AnalyticsSettings.LeanplumAppId,
                                           AnalyticsSettings.LeanplumProdKey,
                                           PlatformInfo.GetVersion(),
                                           LeanplumManager.LeanplumMode.PRODUCTION);


        // Hook up 
        ScreenManager.Instance.ScreenPushed += HandleScreenChanged;
        ScreenManager.Instance.ScreenPopped += HandleScreenChanged;

    }
}
