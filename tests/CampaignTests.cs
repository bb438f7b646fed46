using System;
using System.Collections.Generic;
using System.Linq;
using carnage.client;
using carnage.common.services.carnmatch;
using carnage.common.services.carnquest;
using carnage.common.services.players;
using online.common.services.matches;
using Rules;
using Server;
using TalviNia;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The campaign hub as the program runs it, for a player who has won a mission before: the
/// landing screen's Play button takes the player there, the hub's entering call brings the star
/// rewards, and the map's node, the feature buttons and the popups lead on.
/// </summary>
public class CampaignTests
{
    /// <summary>
    /// A player who has won the first node's mission with the stars given (and picked up the
    /// silver given) comes back to the game (after what the test does meanwhile, if anything) and
    /// presses Play: the campaign screen is up, its entering call answered.
    /// </summary>
    internal static CampaignScreenContext ReturningPlayerAtCampaign(GameServer server, int stars, Action meanwhile = null, int silver = 0)
    {
        Assert.True(StartupScenes.StartToLanding(server));
        ServerTests.WinMatch(CarnageOnlineManager.Instance.Client, silver, stars);
        if (meanwhile != null)
        {
            meanwhile();
        }
        Assert.True(StartupScenes.StartToLanding(server, Environment.GetEnvironmentVariable("GAME_DATA_DIR")));
        return LandingToCampaign();
    }

    /// <summary>
    /// The landing screen's Play button, and the hub once it has been entered.
    /// </summary>
    internal static CampaignScreenContext LandingToCampaign()
    {
        StartupScenes.Click(Object.FindObjectOfType<LandingScreenContext>().PlayButton);
        Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "campaign_screen" && !TransitionManager.Instance.IsTransitioning
            && LucyRequestDispatcher.Instance.ClearOfAllRequests));
        return Object.FindObjectOfType<CampaignScreenContext>();
    }

    /// <summary>
    /// Collects the star rewards the hub shows, one popup after another.
    /// </summary>
    internal static List<string> CollectStarRewards()
    {
        List<string> shown = new List<string>();
        StarRewardPopup popup;
        while ((popup = ScreenManager.Instance.GetTopScreen() as StarRewardPopup) != null)
        {
            shown.Add(popup.transform.Find("m_nameLabel").GetComponent<UILabel>().text);
            StartupScenes.Click(popup, "CollectButton");
            EngineLoop.Frame();
        }
        return shown;
    }

    /// <summary>
    /// Runs frames while the daily reward slots spin, sending each spinning slot the events its
    /// flip animation sends (the stand-in animator plays none), until the spin is over.
    /// </summary>
    static void SpinDailyRewards(DailyRewardContainer days)
    {
        EngineLoop.Frame();
        Assert.True(StartupScenes.RunUntil(() =>
        {
            foreach (DailyReward day in days.dailyRewards.Where(x => x.isRolling))
            {
                day.RollFlipClosing();
                day.RollFlipFinal();
            }
            return days.rerollButton.enabled;
        }));
    }

    [Fact]
    public void TheMapBrowsedAndAMissionPickedWithItsDifficultyStartAMatchOnThatChallenge()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignScreenContext campaign = InventoryTests.AtCampaign(server, 3, 0);
            Assert.Same(campaign, ScreenManager.Instance.GetTopScreen());
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            Node node = RulesManager.instance.GetByName<Node>("Node_Ruins_1");
            int stamina = client.GetActiveCharacterStaminaQuantity();
            // The map is browsed once the hub, on top, has picked the node it focuses on.
            Assert.True(StartupScenes.RunUntil(() => GameManager.Instance.SessionData.GetFocusMapNode(client.ActiveCharacterName, 0) == node));

            List<CampaignScreenContext.CampaignComponentFocus> focus = new List<CampaignScreenContext.CampaignComponentFocus>();
            Singleton<EventBus>.Instance.AddListener<OnCampaignMapFocusChanged>((sender, args) => focus.Add(args.NewCampaignFocus));
            StartupScenes.Click(campaign, "Map");
            StartupScenes.Click(campaign, "m_backButton");
            StartupScenes.Click(campaign, "Map");
            Assert.Equal(new[] { CampaignScreenContext.CampaignComponentFocus.CampaignFocusOnMap, CampaignScreenContext.CampaignComponentFocus.CampaignFocusOnHUD, CampaignScreenContext.CampaignComponentFocus.CampaignFocusOnMap }, focus);

            UICamera.Notify(Object.FindObjectOfType<CampaignNodeButton>().gameObject, "OnClick", null);
            MissionDetailsPopup details = ScreenManager.Instance.GetTopScreen() as MissionDetailsPopup;
            Assert.NotNull(details);
            Assert.Equal("mission_one", GameManager.Instance.SessionData.currentMission.name);
            // Three stars on the first tier open the second, which is where the choice starts.
            Assert.Equal(1, GameManager.Instance.SessionData.currentChallengeIndex);

            // Dragging the tiers on by one shows the third tier, still locked: the choice stays,
            // and the start button is off until the tiers are dragged back.
            Transform select = details.transform.Find("m_challengeDifficultySelect");
            UIScrollView tiers = select.Find("m_challengeDifficultiesScrollView").GetComponent<UIScrollView>();
            tiers.onDragStarted();
            select.Find("m_challengeDifficultiesGrid").GetChild(0).position += Vector3.left;
            tiers.onDragFinished();
            Assert.Equal(1, GameManager.Instance.SessionData.currentChallengeIndex);
            Assert.False(details.transform.Find("m_startButton").GetComponent<UIButton>().isEnabled);
            tiers.onDragStarted();
            select.Find("m_challengeDifficultiesGrid").GetChild(0).position += Vector3.right;
            tiers.onDragFinished();

            StartupScenes.Click(details, "m_startButton");
            Assert.True(StartupScenes.RunUntil(() => GameManager.Instance.GetNextSceneName() == "1. prototype_level"));
            Assert.Equal(stamina - int.Parse(node.costs.Single(x => x.key == "Stamina").value), client.GetActiveCharacterStaminaQuantity());
            Assert.NotEmpty(client.MatchesClient.currentMatchId);
            Assert.Equal("challenge_hard", GameManager.Instance.SessionData.currentChallenge.locName.id);
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));
        }
    }

    [Fact]
    public void TheStarsEarnedBringTheirRewardsOneByOneUnlockingTheQuestsAndTheDailyReward()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignScreenContext campaign = ReturningPlayerAtCampaign(server, 3);
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            Assert.Equal(GameTuningData.Get().starRewards.rewardList.Where(x => x.stars <= 3).Select(x => x.id), client.PlayerClient.activeCharacter.starRewardsClaimed);
            FeatureButton quests = GameObject.Find("TimedQuestButton").GetComponent<FeatureButton>();
            Assert.False(quests.m_UnlockState.activeSelf);

            List<string> shown = CollectStarRewards();
            // Each reward's loot: the feature it unlocks and the currency that comes with it.
            Assert.Equal(4, shown.Count);
            Assert.Contains(LocManager.Instance.GetLocString("reward_quests_unlocked_name"), shown);
            Assert.True(quests.m_UnlockState.activeSelf);
            Assert.False(GameObject.Find("FireteamButton").GetComponent<FeatureButton>().m_UnlockState.activeSelf);
            Assert.IsType<DailyRewards_DaysPopup>(ScreenManager.Instance.GetTopScreen());
            // The progress bar now runs from the last reward reached to the next one.
            StarRewardsInProgress progress = campaign.m_StarRewards.inProgress;
            Assert.Equal(new[] { "3", "3", "5" }, new[] { progress.totalStarsLabel.text, progress.previousTargetLabel.text, progress.currentTargetLabel.text });
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));
        }
    }

    [Fact]
    public void TheDailyRewardIsReRolledForGoldThenClaimedOnceADay()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignScreenContext campaign = ReturningPlayerAtCampaign(server, 3);
            CollectStarRewards();
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            Character character = client.PlayerClient.activeCharacter;
            DailyRewardContainer days = ((DailyRewards_DaysPopup)ScreenManager.Instance.GetTopScreen()).dailyRewardContainer;
            int gold = client.GetCurrencyCount(GameConst.Currency.Hard);

            // The first look at the week's rewards spins them; no re-roll until they stop.
            SpinDailyRewards(days);
            StartupScenes.Click(days.rerollButton.gameObject);
            Assert.True(StartupScenes.RunUntil(() => client.GetCurrencyCount(GameConst.Currency.Hard) != gold));
            Assert.Equal(gold - GameTuningData.Get().dailyRewardRerollCost, client.GetCurrencyCount(GameConst.Currency.Hard));

            // The day to claim is the one whose button is enabled.
            StartupScenes.Click(days.dailyRewards[character.dailyRewardStreak].button.gameObject);
            Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is CampaignScreenContext));
            Assert.Equal(1, character.dailyRewardStreak);
            Assert.True(character.dailyRewardLastClaimed.HasValue);

            // Back on the map the same day, the claimed reward is not offered again.
            GameManager.Instance.TransitionScene("campaign_screen", false);
            Assert.True(StartupScenes.RunUntil(() => campaign == null && !TransitionManager.Instance.IsTransitioning && LucyRequestDispatcher.Instance.ClearOfAllRequests));
            Assert.IsType<CampaignScreenContext>(ScreenManager.Instance.GetTopScreen());
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));
        }
    }

    [Fact]
    public void TheUnlockedQuestButtonPressedWithAPadShowsTheTimedQuestWhichIsReRolledForSilver()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignScreenContext campaign = InventoryTests.AtCampaign(server, 3, 0);
            CarnageClient client = CarnageOnlineManager.Instance.Client;

            // With a pad connected, the hub selects its fireteam button; the left stick moves the
            // selection to the quest button, and A (a quarter second after a move) presses it.
            EngineLoop.ConnectJoysticks("Gamepad");
            Assert.True(StartupScenes.RunUntil(() => UICamera.selectedObject == GameObject.Find("FireteamButton")));
            EngineLoop.HoldAxis("LeftStickX", 1f);
            EngineLoop.Frame();
            Assert.Equal("TimedQuestButton", UICamera.selectedObject.name);
            System.Threading.Thread.Sleep(250);
            StartupScenes.Press(KeyCode.JoystickButton0);
            QuestScreen screen = Assert.IsType<QuestScreen>(ScreenManager.Instance.GetTopScreen());
            CarnTimedQuestDTO quest = client.QuestsClient.GetQuest(client.PlayerClient.activeCharacter.id);
            Assert.Equal(quest.quest.subQuests.Count, screen.m_QuestScrollViewModule.grid.transform.childCount);
            int silver = client.GetCurrencyCount(GameConst.Currency.Soft);

            StartupScenes.Click(screen.m_RefreshButton.gameObject);
            Assert.True(StartupScenes.RunUntil(() => QuestManager.Instance.isNew));
            Assert.Equal(silver - GameTuningData.Get().timedQuestData.reRollCost, client.GetCurrencyCount(GameConst.Currency.Soft));
            Assert.NotSame(quest, client.QuestsClient.GetQuest(client.PlayerClient.activeCharacter.id));
            StartupScenes.Click(screen, "BackButton");
            Assert.Same(campaign, ScreenManager.Instance.GetTopScreen());
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));
        }
    }

    /// <summary>
    /// Presses the button of the node at that location on the floor shown.
    /// </summary>
    static void PressNode(string location)
    {
        UICamera.Notify(Singleton<CampaignManager>.Instance.NodeButtonsByLocation[location].gameObject, "OnClick", null);
    }

    /// <summary>
    /// Presses the transfer node at that location: once the floor manager has moved to the other
    /// floor and the map has faded back in, the map's name label.
    /// </summary>
    static string Transfer(CampaignScreenContext campaign, string location, string floor)
    {
        PressNode(location);
        UILabel mapName = campaign.transform.Find("m_currentMapNameLabel").GetComponent<UILabel>();
        Assert.True(StartupScenes.RunUntil(() => CampaignFloorManager.Instance.GetCurrentFloorName() == floor && campaign.m_MapTransitionSprite.color.a == 0));
        return mapName.text;
    }

    [Fact]
    public void TheTransferNodesMoveBetweenTheNamedFloorsAndTheSecondFloorsMissionOpensOnceTheFirstIsWon()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            // A new player presses Play, quits the onboarding mission and closes the inventory.
            Assert.True(StartupScenes.StartToLanding(server));
            StartupScenes.Click(Object.FindObjectOfType<LandingScreenContext>().PlayButton);
            MissionTests.InLevel();
            StartupScenes.Click(MissionTests.Pause(), "QuitButton");
            Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is InventoryScreen));
            StartupScenes.Click(ScreenManager.Instance.GetTopScreen(), "BackButtonLg");
            CampaignScreenContext campaign = Object.FindObjectOfType<CampaignScreenContext>();
            Assert.Equal(new[] { "Imperial Ruins", "IMPERIAL RUINS" }, new[] { campaign.ZoneName.text, campaign.transform.Find("m_currentMapNameLabel").GetComponent<UILabel>().text });
            Assert.Equal("FROZEN WASTES", Transfer(campaign, "Node_Ruins_Transfer", "FrozenWastes"));
            Node second = RulesManager.instance.GetByName<Node>("Node_Wastes_1");
            Assert.Equal((int)CampaignScreenContext.NodeState.LOCKED, second.state);
            PressNode("Node_Wastes_1");
            Assert.Same(campaign, ScreenManager.Instance.GetTopScreen());

            // The first mission, back on the first floor, won.
            Assert.Equal("IMPERIAL RUINS", Transfer(campaign, "Node_Wastes_Transfer", "ImperialRuins"));
            PressNode("Node_Ruins_1");
            StartupScenes.Click(Assert.IsType<MissionDetailsPopup>(ScreenManager.Instance.GetTopScreen()), "m_startButton");
            MissionTests.InLevel();
            Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is LevelEndPopup));
            GameManager.Instance.TransitionScene("campaign_screen", false);
            Assert.True(StartupScenes.RunUntil(() => campaign == null && !TransitionManager.Instance.IsTransitioning && LucyRequestDispatcher.Instance.ClearOfAllRequests));
            campaign = Object.FindObjectOfType<CampaignScreenContext>();

            // Its star (a run that fights no one earns one) shows on the node once the reward it
            // brought, the mission's loot and the inventory are closed; then the map and a pad are
            // free again: the left stick moves the selection from the fireteam button on.
            CollectStarRewards();
            ScreenManager.Instance.PopScreen<DailyRewards_DaysPopup>();
            Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is ClaimPopup));
            StartupScenes.Click(ScreenManager.Instance.GetTopScreen(), "m_closeButton");
            StartupScenes.Click(Assert.IsType<InventoryScreen>(ScreenManager.Instance.GetTopScreen()), "BackButtonLg");
            EngineLoop.ConnectJoysticks("Gamepad");
            Assert.True(StartupScenes.RunUntil(() => !campaign.MapBlocker.activeSelf && UICamera.selectedObject == GameObject.Find("FireteamButton")));
            EngineLoop.HoldAxis("LeftStickX", 1f);
            EngineLoop.Frame();
            Assert.Equal("TimedQuestButton", UICamera.selectedObject.name);
            Transfer(campaign, "Node_Ruins_Transfer", "FrozenWastes");
            Assert.Equal((int)CampaignScreenContext.NodeState.UNLOCKED_NEW, second.state);
            PressNode("Node_Wastes_1");
            Assert.IsType<MissionDetailsPopup>(ScreenManager.Instance.GetTopScreen());
            Assert.Equal("mission_two", GameManager.Instance.SessionData.currentMission.name);
            Assert.True(MissionTests.Errors() == string.Empty, MissionTests.Errors());
        }
    }

    [Fact]
    public void AQuestRewardAnsweredWithAMatchIsNotHandedOutAgainAtTheHub()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            // Entering the hub gave the player a timed quest; two won missions do its missions
            // sub-quest, whose reward comes with the second match's answer.
            CampaignScreenContext campaign = InventoryTests.AtCampaign(server, 3, 0);
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            ServerTests.WinMatch(client, 0, 3);
            Assert.NotEmpty(ServerTests.WinMatch(client, 0, 3).questResults.newRewards);

            GameManager.Instance.TransitionScene("campaign_screen", false);

            Assert.True(StartupScenes.RunUntil(() => campaign == null && !TransitionManager.Instance.IsTransitioning && LucyRequestDispatcher.Instance.ClearOfAllRequests));
            Assert.Empty(ScreenManager.Instance.GetScreenStack().OfType<ClaimPopup>());
            Assert.Empty(GameManager.Instance.rewardCache.Consume(RewardSource.Quest));
        }
    }

    [Fact]
    public void ACodexEntryOpenedIsUnlockedOnTheServerAtTheNextVisitToTheHubThenReportedRead()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignScreenContext campaign = ReturningPlayerAtCampaign(server, 0);
            CodexNode node = Object.FindObjectOfType<CodexNode>();
            Assert.False(node.IsNewArtParent.activeSelf);

            // The codex opens on the entry, listed with its text.
            UICamera.Notify(node.CodexNodeButton.gameObject, "OnClick", null);
            CodexPopup codex = Assert.IsType<CodexPopup>(ScreenManager.Instance.GetTopScreen());
            UILabel entry = codex.GetComponentInChildren<UITable>().GetComponentInChildren<UILabel>();
            Assert.Equal("The ruins were a city of the Imperium before the war reached it.", entry.text);
            Assert.Same(entry.gameObject, UICamera.selectedObject);
            Assert.Equal(node.CodexName, PlayerPrefs.GetString("Carnage_Codex"));
            StartupScenes.Click(codex, "CloseButton");
            Assert.Same(campaign, ScreenManager.Instance.GetTopScreen());

            GameManager.Instance.TransitionScene("campaign_screen", false);
            Assert.True(StartupScenes.RunUntil(() => campaign == null && !TransitionManager.Instance.IsTransitioning && LucyRequestDispatcher.Instance.ClearOfAllRequests));
            Assert.False(PlayerPrefs.HasKey("Carnage_Codex"));

            // The next time the game starts, the player's codex holds the entry, new until read.
            Assert.True(StartupScenes.StartToLanding(server, Environment.GetEnvironmentVariable("GAME_DATA_DIR")));
            node = LandingToCampaign().GetComponentInChildren<CodexNode>();
            Player player = CarnageOnlineManager.Instance.Client.PlayerClient.player;
            Assert.True(node.IsNewArtParent.activeSelf);
            UICamera.Notify(node.CodexNodeButton.gameObject, "OnClick", null);
            Assert.True(StartupScenes.RunUntil(() => player.IsCodexViewed(node.CodexName)));
            Assert.False(node.IsNewArtParent.activeSelf);
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));
        }
    }
}
