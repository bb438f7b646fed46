using System;
using System.Linq;
using carnage.client;
using carnage.common.services.carnmatch;
using carnage.common.services.players;
using online.common.services.matches;
using Rules;
using Server;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Playing a campaign mission as the program runs it: picked on the campaign map and started from
/// its details, the level loads and the player runs through it, meeting the grunts its stretches
/// spawn, to the end of the ruins or to a quit from the pause menu (which also resumes and
/// restarts it); the match is reported, and a won mission's results lead on.
/// </summary>
public class MissionTests : IDisposable
{
    private readonly GameServer server = new GameServer(0).Start();

    public void Dispose()
    {
        server.Stop();
    }

    /// <summary>
    /// A player who has played the first mission before comes back to the campaign, picks the
    /// mission on the map and presses Start: the level is loaded and play has begun.
    /// </summary>
    internal static ComponentAccessor PlayMissionFromDetails(GameServer server, Action meanwhile = null)
    {
        CampaignTests.ReturningPlayerAtCampaign(server, 0, meanwhile);
        UICamera.Notify(Object.FindObjectOfType<CampaignNodeButton>().gameObject, "OnClick", null);
        StartupScenes.Click(Assert.IsType<MissionDetailsPopup>(ScreenManager.Instance.GetTopScreen()), "m_startButton");
        return InLevel();
    }

    /// <summary>
    /// Runs frames until the level is loaded and play has begun; its main player.
    /// </summary>
    internal static ComponentAccessor InLevel()
    {
        Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "1. prototype_level" && !TransitionManager.Instance.IsTransitioning && Time.timeScale > 0));
        return LevelManager.Instance.MainPlayer;
    }

    /// <summary>
    /// Runs the player on through the level, throwing a grenade (the HUD's button) at each enemy
    /// that comes within reach ahead, until the condition holds.
    /// </summary>
    internal static void RunUntil(ComponentAccessor player, Func<bool> condition)
    {
        GameObject grenade = Object.FindObjectOfType<BoostButtonPress>().gameObject;
        Assert.True(StartupScenes.RunUntil(() =>
        {
            float x = player.go.transform.position.x;
            if (Object.FindObjectsOfType<CombatData>().Any(e => e.IsAlive && !e.IsPlayerTeam && e.transform.position.x > x && e.transform.position.x < x + 8))
            {
                UICamera.Notify(grenade, "OnClick", null);
            }
            return condition();
        }));
    }

    /// <summary>
    /// Runs the player to the end of the level: the results of the won mission are up.
    /// </summary>
    internal static LevelEndPopup RunToTheEnd(ComponentAccessor player)
    {
        RunUntil(player, () => ScreenManager.Instance.GetTopScreen() is LevelEndPopup);
        return (LevelEndPopup)ScreenManager.Instance.GetTopScreen();
    }

    /// <summary>
    /// Presses the HUD's pause button: the pause menu, the game stopped.
    /// </summary>
    internal static PauseMenuPopup Pause()
    {
        StartupScenes.Click(Object.FindObjectOfType<TopHudBar>(), "PauseButton");
        Assert.Equal(0, Time.timeScale);
        return Assert.IsType<PauseMenuPopup>(ScreenManager.Instance.GetTopScreen());
    }

    /// <summary>
    /// Takes the won mission's results on to its story as a player does: the slides come in (as
    /// their animations report), Next brings the level-up (when the run earned one), whose click
    /// shows the story.
    /// </summary>
    internal static void OnToTheStory(LevelEndPopup results)
    {
        results.StarsSlideCompleted();
        results.BackgroundSlideCompleted();
        results.LootSlideCompleted();
        StartupScenes.Click(results, "NextButton");
        if (ScreenManager.Instance.GetTopScreen() is LevelUpPopup)
        {
            StartupScenes.Click(ScreenManager.Instance.GetTopScreen().gameObject);
        }
        results.StorySlideCompleted();
        EngineLoop.Frame();
    }

    /// <summary>
    /// The errors logged since start-up, but the one each way out of a level logs: the level puts
    /// the front end's sounds back (LevelManagerCallbacks.OnLeaveGameScene) while the transition
    /// has loading turned off, and the asset manager loads them all the same.
    /// </summary>
    internal static string Errors()
    {
        return string.Join("\n", StartupScenes.Errors.Where(x => !x.StartsWith("LoadAsset 'AudioController_FE'")));
    }

    [Fact]
    public void AMissionStartedFromItsDetailsIsPlayedToTheEndOfTheRuinsAndReportedAsAWin()
    {
        ComponentAccessor player = PlayMissionFromDetails(server);
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Node node = GameManager.Instance.SessionData.currentNode;
        int stamina = client.GetActiveCharacterStaminaQuantity();
        int silver = client.GetCurrencyCount(GameConst.Currency.Soft);

        RunToTheEnd(player);

        // The two middle stretches each spawned a grunt as the player reached their event node,
        // and the grenades killed both: 20 points each, and a run that kills every enemy earns all
        // three stars.
        SessionData.LevelResultsData results = GameManager.Instance.SessionData.levelResultsData;
        Assert.Equal(2, results.levelKills);
        Assert.Equal(40, results.levelScore);
        LevelProgress progress = client.ActiveCharacter.GetLevelProgressForID(node.id);
        Assert.Equal(3, progress.GetStarsForChallengeIndex(0));
        Assert.Contains("mission_one", progress.missions);
        Assert.True(client.GetCurrencyCount(GameConst.Currency.Soft) > silver);
        Assert.Equal(stamina, client.GetActiveCharacterStaminaQuantity());
        Assert.Contains("onboardingFirstMission", OnboardingManager.Instance.CompletedOnboardingNames);
        // Play Games is never signed in: the platform achievements were never set up, and the
        // match's end reports none.
        Assert.Empty(Singleton<Achievements>.Instance.socialIDLookup);
        Assert.True(Errors() == string.Empty, Errors());
    }

    [Fact]
    public void ThePauseMenuResumesAndRestartsTheMission_AndItsQuitReportsADropAndGoesBackToTheCampaign()
    {
        ComponentAccessor player = PlayMissionFromDetails(server);
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        string map = Utilities.LevelHelper.GetMapNameFromNodeDefinition(GameManager.Instance.SessionData.currentNode);
        RunUntil(player, () => player.go.GetComponent<GameplayStatTracker>().LevelKills == 1);

        // Paused in the kill's slow motion, the game stays still past its end; resumed, the slow
        // motion ends and the player plays on to the second grunt.
        PauseMenuPopup pause = Pause();
        float paused = Time.realtimeSinceStartup;
        Assert.True(StartupScenes.RunUntil(() => Time.realtimeSinceStartup > paused + GameTuningData.Get().gameplayData.killSlowDuration));
        Assert.Equal(0, Time.timeScale);
        StartupScenes.Click(pause, "ResumeButton");
        Assert.True(StartupScenes.RunUntil(() => Time.timeScale == 1));
        RunUntil(player, () => player.go.GetComponent<GameplayStatTracker>().LevelKills == 2);

        // A restart plays the mission again on a new match.
        string match = client.MatchesClient.currentMatchId;
        StartupScenes.Click(Pause(), "RestartButton");
        Assert.True(StartupScenes.RunUntil(() => TransitionManager.Instance.IsTransitioning));
        InLevel();
        Assert.NotEqual(match, client.MatchesClient.currentMatchId);

        StartupScenes.Click(Pause(), "QuitButton");

        Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "campaign_screen" && !TransitionManager.Instance.IsTransitioning && LucyRequestDispatcher.Instance.ClearOfAllRequests));
        Assert.Equal(1, Time.timeScale);
        // Reported as a drop: the mission's leaderboard has no score for it.
        Assert.Empty(ServerTests.Answer(client.LeaderboardsClient.GetLeaderboardsByMap(map, "score", new string[0], null, null, 0, 10)).leaderboards[0].entries);
        Assert.True(Errors() == string.Empty, Errors());
    }

    [Fact]
    public void TheResultsShowTheRunAndTheMissionsLeaderboardThenTheLevelUpAndTheStoryLeadBackToTheCampaign()
    {
        // A friend who scored more on the mission.
        CarnageClient friend = null;
        LevelEndPopup results = RunToTheEnd(PlayMissionFromDetails(server, () =>
        {
            friend = SocialTests.Friend();
            Node node = RulesManager.instance.GetByName<Node>("Node_Ruins_1");
            ServerTests.Answer(friend.MatchesClient.StartMatch(node.id, node.name + "__1", "campaign", 0, new System.Collections.Generic.Dictionary<string, string>()));
            ServerTests.Answer(friend.MatchesClient.ReportMatchOutcome(friend.UserId, new LevelProgress { levelID = node.id }, MatchOutcome.Win, 300, new CarnEndOfMatchReport(), null, null, false, null));
        }));
        Transform popup = results.transform;
        Assert.Equal("40", popup.Find("m_levelScoreValueLabel").GetComponent<UILabel>().text);

        // The popup's slides report coming in, as its animations do.
        results.StarsSlideCompleted();
        results.BackgroundSlideCompleted();
        results.LootSlideCompleted();
        Transform grid = popup.Find("m_levelLeaderboard/m_leaderboardGrid");
        Assert.True(StartupScenes.RunUntil(() => grid.childCount == 2));
        ResultsLeaderboardEntry[] rows = grid.GetComponentsInChildren<ResultsLeaderboardEntry>();
        Assert.Equal(new[] { "300", "1" }, new[] { rows[0].m_label_score_value.text, rows[0].m_label_rank_value.text });
        Assert.Equal(new[] { "Guest", "40", "2" }, new[] { rows[1].m_label_username.text, rows[1].m_label_score_value.text, rows[1].m_label_rank_value.text });

        // The grunts' experience took the player from level 1 to 2.
        StartupScenes.Click(results, "NextButton");
        LevelUpPopup levelUp = Assert.IsType<LevelUpPopup>(ScreenManager.Instance.GetTopScreen());
        Assert.Equal("Level 2", levelUp.transform.Find("currentLevelLabel").GetComponent<UILabel>().text);
        StartupScenes.Click(levelUp.gameObject);
        Assert.Same(results, ScreenManager.Instance.GetTopScreen());
        Assert.Equal("Reach the end of the ruins alive.", popup.Find("m_levelStoryLabel").GetComponent<UILabel>().text);
        results.StorySlideCompleted();
        EngineLoop.Frame();
        Assert.True(popup.Find("m_retryButton").gameObject.activeSelf);

        StartupScenes.Click(results, "NextButton");
        Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "campaign_screen" && !TransitionManager.Instance.IsTransitioning && LucyRequestDispatcher.Instance.ClearOfAllRequests));
        CampaignTests.CollectStarRewards();
        ScreenManager.Instance.PopScreen<DailyRewards_DaysPopup>();
        // The quest's rewards come in chests, each opened by a press and the end of its opening
        // (which its animation reports); then the popup's close button closes it. The inventory
        // then shows what the mission gave, in a popup closed the same way.
        ClaimPopup claim = Assert.IsType<ClaimPopup>(ScreenManager.Instance.GetTopScreen());
        foreach (RewardClaimChest chest in claim.transform.Find("m_rewardGrid").GetComponentsInChildren<RewardClaimChest>())
        {
            UICamera.Notify(chest.button.gameObject, "OnClick", null);
            chest.AnimationComplete();
        }
        UICamera.Notify(claim.transform.Find("m_closeButton").gameObject, "OnClick", null);
        Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is ClaimPopup && ScreenManager.Instance.GetTopScreen() != claim));
        UICamera.Notify(ScreenManager.Instance.GetTopScreen().transform.Find("m_closeButton").gameObject, "OnClick", null);
        Assert.IsType<InventoryScreen>(ScreenManager.Instance.GetTopScreen());

        // The codex lists the level-up's entry with its text.
        UICamera.Notify(Object.FindObjectOfType<CodexNode>().CodexNodeButton.gameObject, "OnClick", null);
        Transform entry = Assert.IsType<CodexPopup>(ScreenManager.Instance.GetTopScreen()).m_EntryTable.transform.Find("ultraMarine_2_codex");
        Assert.Equal("The Marine reached level 2.", entry.GetComponent<UILabel>().text);
        Assert.True(Errors() == string.Empty, Errors());
    }

    [Fact]
    public void RetryPlaysTheMissionAgainOnANewMatch_AndTheServerKeepsWhatTheRunsEarned()
    {
        // A run to the end that fights no one earns one star.
        PlayMissionFromDetails(server);
        Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is LevelEndPopup));
        LevelEndPopup results = (LevelEndPopup)ScreenManager.Instance.GetTopScreen();
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Node node = GameManager.Instance.SessionData.currentNode;
        Assert.Equal(1, client.ActiveCharacter.GetLevelProgressForID(node.id).GetStarsForChallengeIndex(0));
        string match = client.MatchesClient.currentMatchId;
        int stamina = client.GetActiveCharacterStaminaQuantity();

        OnToTheStory(results);
        StartupScenes.Click(results, "m_retryButton");
        Assert.True(StartupScenes.RunUntil(() => TransitionManager.Instance.IsTransitioning));
        ComponentAccessor player = InLevel();

        Assert.NotEqual(match, client.MatchesClient.currentMatchId);
        Assert.Equal(stamina - 2, client.GetActiveCharacterStaminaQuantity());
        RunToTheEnd(player);
        Assert.Equal(2, GameManager.Instance.SessionData.levelResultsData.levelKills);
        Assert.True(Errors() == string.Empty, Errors());

        // The game started again has the level the second win showed, and its experience, and the
        // three stars that open the second tier, where the mission's details start.
        int level = player.combatData.m_level;
        float exp = player.combatData.m_exp;
        Assert.True(StartupScenes.StartToLanding(server, Environment.GetEnvironmentVariable("GAME_DATA_DIR")));
        client = CarnageOnlineManager.Instance.Client;
        Assert.Equal(2, level);
        Assert.Equal(level, client.ActiveCharacterLevel);
        Assert.Equal(exp, client.ActiveCharacterExp);
        CampaignTests.LandingToCampaign();
        UICamera.Notify(Object.FindObjectOfType<CampaignNodeButton>().gameObject, "OnClick", null);
        Assert.IsType<MissionDetailsPopup>(ScreenManager.Instance.GetTopScreen());
        Assert.Equal(1, GameManager.Instance.SessionData.currentChallengeIndex);
        Assert.True(Errors() == string.Empty, Errors());
    }

    [Fact]
    public void AGruntStrikesAPlayerWhoStandsBesideItDead_ThenHisRespawnIsPaidInGoldTillTheGoldRunsShortAndHeQuits()
    {
        // A player with the gold of his star rewards plays the first mission, up to its first
        // grunt; there he stands (his speed taken away), the grunt beside him.
        InventoryTests.AtCampaign(server, 3, 0);
        UICamera.Notify(Object.FindObjectOfType<CampaignNodeButton>().gameObject, "OnClick", null);
        StartupScenes.Click(Assert.IsType<MissionDetailsPopup>(ScreenManager.Instance.GetTopScreen()), "m_startButton");
        ComponentAccessor player = InLevel();
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        int gold = client.GetCurrencyCount(GameConst.Currency.Hard);
        CombatData grunt = null;
        Assert.True(StartupScenes.RunUntil(() => (grunt = Object.FindObjectsOfType<CombatData>().FirstOrDefault(x => !x.IsPlayerTeam)) != null));
        Status stand = new Status { name = "stand" };
        stand.modifiers.Add(new Modifier { type = ModifierType.SpeedPercent, value = -100 });
        player.combatData.rulesMixin.AddStatus(stand, player.go, player.go);
        grunt.transform.position = player.go.transform.position;

        float health = player.combatData.m_healthPoints;
        Assert.True(StartupScenes.RunUntil(() => player.combatData.m_healthPoints < health));
        Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is YouAreDeadPopup));
        Assert.False(player.combatData.IsAlive);

        // The first respawn costs 5 gold: he is back, at full health.
        UICamera.Notify(Object.FindObjectOfType<RespawnButton>().gameObject, "OnClick", null);
        Assert.True(StartupScenes.RunUntil(() => player.combatData.IsAlive));
        Assert.Equal(health, player.combatData.m_healthPoints);
        Assert.Equal(gold - 5, client.GetCurrencyCount(GameConst.Currency.Hard));
        Assert.False(ScreenManager.Instance.GetTopScreen() is YouAreDeadPopup);

        // The second costs 15, more than he has left: he stays dead, and quits.
        Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is YouAreDeadPopup));
        YouAreDeadPopup dead = (YouAreDeadPopup)ScreenManager.Instance.GetTopScreen();
        UICamera.Notify(dead.GetComponentInChildren<RespawnButton>().gameObject, "OnClick", null);
        for (int i = 0; i < 30; i++)
        {
            EngineLoop.Frame();
        }
        Assert.False(player.combatData.IsAlive);
        Assert.Same(dead, ScreenManager.Instance.GetTopScreen());
        Assert.Equal(gold - 5, client.GetCurrencyCount(GameConst.Currency.Hard));

        UICamera.Notify(dead.transform.Find("QuitButton").gameObject, "OnClick", null);
        Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "campaign_screen" && !TransitionManager.Instance.IsTransitioning && LucyRequestDispatcher.Instance.ClearOfAllRequests));
        Assert.True(Errors() == string.Empty, Errors());
    }
}
