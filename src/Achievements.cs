/*
 * Keeps a registry of achievement quests built from tuning data once the social user is signed in,
 * and feeds end-of-match results into it. Register creates a singleton that survives scene loads
 * and seeds an empty quest list for every QuestType value. It then runs setup at once if the user
 * is already authenticated, or else on the login event. Setup generates one Quest per tuning entry
 * that has a non-empty, unseen Google ID, and indexes it by ID, by quest and by type.
 * ProcessEndOfMatch walks the KILL, DAMAGE and MISSION lists and hands each quest's progress to
 * ReportProgress.
 */
using BribeVo;
using BribeVo.Bento;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class Achievements : Singleton<Achievements>
{
    /// <summary>
    /// Set on the first setup, so a later login event does not generate a second set of quests into
    /// the type lists.
    /// </summary>
    private bool achievementsSetup;
    /// <summary>
    /// Register adds an empty list for every QuestType value, so indexing by type in setup and in
    /// ProcessEndOfMatch always finds a key.
    /// </summary>
    public Dictionary<QuestType, List<Quest>> playerAchievements = new Dictionary<QuestType, List<Quest>>();
    public Dictionary<string, QuestDescription> questDescriptionLookup = new Dictionary<string, QuestDescription>();
    /// <summary>
    /// Keyed by the Quest instances generated in setup; ReportProgress logs an error for any quest
    /// not found here.
    /// </summary>
    public Dictionary<Quest, string> socialIDLookup = new Dictionary<Quest, string>();

    public static void Register()
    {
        Achievements component = Singleton<Achievements>.Create();
        UnityEngine.Object.DontDestroyOnLoad(component);

        Rules.GameTuningData gameTuningData = Rules.GameTuningData.Get();

        foreach (QuestType type in Enum.GetValues(typeof(QuestType)))
        {
            component.playerAchievements.Add(type, new List<Quest>());
        }

        // The handler ignores its arguments, so passing nulls for an already signed-in user does
        // the same as a login event.
        if(UnityEngine.Social.localUser.authenticated)
        {
            component.OnAchievementsLoginSucceeded(null, null);
        }
        else
        {
            BentoSocialWrapper.onLoggedIn += component.OnAchievementsLoginSucceeded;
        }
    }

    public void OnAchievementsLoginSucceeded(BentoSocialWrapper wrapper, string accountID)
    {
        if (!achievementsSetup)
        {
            achievementsSetup = true;
            Rules.GameTuningData gameTuningData = Rules.GameTuningData.Get();
            for (int i = 0, c = gameTuningData.achievements.Count; i < c; i++)
            {
                Rules.AchievementQuestLookup lookup = gameTuningData.achievements[i];

                QuestDescription questDescription = Rules.RulesManager.Instance().GetByName<QuestDescription>(lookup.questReference);

                // Entries with an empty Google ID are skipped, and the first entry for an ID wins:
                // two entries sharing an ID yield one quest.
                if (!string.IsNullOrEmpty(lookup.googleID) && !questDescriptionLookup.ContainsKey(lookup.googleID))
                {
                    questDescriptionLookup.Add(lookup.googleID, questDescription);

                    Quest quest = questDescription.Generate(0, null, null, 0);
                    socialIDLookup.Add(quest, lookup.googleID);
                    playerAchievements[questDescription.type].Add(quest);
                }
            }
        }
    }

    /// <summary>
    /// Progress of zero or less is ignored; positive progress for a quest missing from
    /// socialIDLookup logs an error with the description's name.
    /// </summary>
    public void ReportProgress(Quest quest, int progress)
    {
        QuestDescription description = Rules.RulesManager.Instance().GetByID<QuestDescription>(quest.id);

        if (progress > 0)
        {
            string socialID = null;
            if (!socialIDLookup.TryGetValue(quest, out socialID))
            {
                GARLETORDebug.LogError("Achievements.ReportProgress Error, tried to report a quest that wasn't registered. Quest Name: " + description.name);
            }
        }
    }

    public IEnumerator KeepTryingToReportGoogleProgress(string socialID, int progress, bool isSingleStep)
    {
        bool success = false;
        bool waitingForResponse = false;

        while (!success)
        {
            if (!waitingForResponse)
            {
                waitingForResponse = true;
            }
            yield return new UnityEngine.WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Sends one report at a time through Unity's Social API and checks again every five seconds.
    /// The callback clears waitingForResponse and records the result, so a failed report is resent
    /// on the next pass and a successful one ends the loop.
    /// </summary>
    public IEnumerator KeepTryingToReportAppleProgress(string socialID, double progress)
    {
        bool success = false;
        bool waitingForResponse = false;

        while (!success)
        {
            if (!waitingForResponse)
            {
                waitingForResponse = true;
                UnityEngine.Social.ReportProgress(socialID, progress, (responseSuccess) =>
                    {
                        waitingForResponse = false;
                        success = responseSuccess;
                    });
            }
            yield return new UnityEngine.WaitForSeconds(5);
        }
    }

    public static void ProcessEndOfMatch(CarnEndOfMatchReport matchReport, int nodeID, object target)
    {
        if (Exists)
        {
            // Nothing is processed unless the singleton exists and Google Play Games is signed in.
            if (GooglePlayGames.PlayGamesPlatform.Instance == null || !GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
                return;

            //loop through the player quests 
            var allAchievements = Singleton<Achievements>.Instance.playerAchievements;
            // KILL and DAMAGE quests read the match report, while MISSION quests use the node ID;
            // quests of other types are not reported here.
            var killQuests = Singleton<Achievements>.Instance.playerAchievements[QuestType.KILL];
            for (int i = 0, c = killQuests.Count; i < c; i++)
            {
                Quest quest = killQuests[i];
                Singleton<Achievements>.Instance.ReportProgress(quest, quest.GetProgress(matchReport, target));
            }
            var damageQuests = Singleton<Achievements>.Instance.playerAchievements[QuestType.DAMAGE];
            for (int i = 0, c = damageQuests.Count; i < c; i++)
            {
                Quest quest = damageQuests[i];
                Singleton<Achievements>.Instance.ReportProgress(quest, quest.GetProgress(matchReport, target));
            }

            var missionQuests = Singleton<Achievements>.Instance.playerAchievements[QuestType.MISSION];
            for (int i = 0, c = missionQuests.Count; i < c; i++)
            {
                Quest quest = missionQuests[i];
                Singleton<Achievements>.Instance.ReportProgress(quest, quest.GetMissionProgress(nodeID, target));
            }
        }
    }
}
