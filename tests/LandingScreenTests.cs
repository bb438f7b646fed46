/*
 * Drives the whole client through start-up against an in-process GameServer and checks three
 * things: what the landing screen stack holds, where its Play button leads, and which live event
 * statuses reach the level's enemies. Each test owns its server through a using block, so the
 * server is disposed when the test ends. StartToLanding must succeed before any screen or client
 * singleton is read. The first test starts twice against one server and the same data directory,
 * so the second start sees the state the first left behind.
 */
using System;
using System.Linq;
using carnage.client;
using Rules;
using Server;
using TalviNia;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The landing screen as start-up leaves it, and its Play button (what the scene wires it to,
/// LocalLoginCallback): a new player is registered and sent into the onboarding mission (a quit
/// from which leaves it undone), a returning one to the campaign.
/// </summary>
public class LandingScreenTests
{
    [Fact]
    public void TheLandingScreenAsksForThePurchaseShowsTheNewsOnceAndPlaysOnToTheCampaign()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            Assert.True(StartupScenes.StartToLanding(server));
            // The stack is read top first: the news popup sits above the purchase popup, which
            // sits above the landing screen.
            UIScreen[] stack = ScreenManager.Instance.GetScreenStack().ToArray();
            Popup news = Assert.IsType<GenericPopup>(stack[0]);
            Assert.Contains("Welcome", news.Description.text);
            Assert.IsType<AppNotPurchasedPopup>(stack[1]);
            Assert.IsType<LandingScreenContext>(stack[2]);
            // The assert after the restart below requires that the player is no longer new once
            // this match has been won on the server.
            ServerTests.WinMatch(CarnageOnlineManager.Instance.Client, 0, 1);

            // Passing the same data directory back keeps the saved state, so the news is not shown
            // again and the purchase popup is now on top.
            Assert.True(StartupScenes.StartToLanding(server, Environment.GetEnvironmentVariable("GAME_DATA_DIR")));
            Assert.IsType<AppNotPurchasedPopup>(ScreenManager.Instance.GetTopScreen());
            Assert.False(CarnageOnlineManager.Instance.Client.IsNewPlayer);
            StartupScenes.Click(Object.FindObjectOfType<LandingScreenContext>().PlayButton);
            // RunUntil's result is asserted so the test fails if the campaign scene never loads.
            Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "campaign_screen"));
            Assert.NotNull(FriendsList.Instance);
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));
        }
    }

    [Fact]
    public void ANewPlayersPlayRegistersThePlayerAndStartsTheOnboardingMission()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            Assert.True(StartupScenes.StartToLanding(server));
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            Assert.True(client.IsNewPlayer);
            // Read before Play so that the drop in stamina the mission costs can be checked
            // afterwards.
            int stamina = client.GetActiveCharacterStaminaQuantity();
            Assert.Equal(GameTuningData.Get().campaignStamina.initialStamina, stamina);
            // A new character's inventory is free pages times slots per page; for example, 2 pages
            // of 20 slots give 40.
            Assert.Equal(GameTuningData.Get().inventoryTuning.inventorySlotsPerPage * GameTuningData.Get().inventoryTuning.numberOfFreePages, client.GetActiveCharacterInventorySize());

            StartupScenes.Click(Object.FindObjectOfType<LandingScreenContext>().PlayButton);
            Assert.True(StartupScenes.RunUntil(() => GameManager.Instance.GetNextSceneName() == "1. prototype_level"));
            // The onboarding nodes are a comma-separated list whose first entry is the mission
            // Play starts; for example, "a,b" yields "a".
            Node onboarding = RulesManager.instance.GetByName<Node>(GameTuningData.Get().onboardTuningData.onboardingLevelNodes.Split(',')[0]);
            Assert.Equal(onboarding.id, GameManager.Instance.SessionData.currentNodeID);
            Assert.Equal(onboarding.name, GameManager.Instance.SessionData.GetFocusMapNode(client.ActiveCharacterName, 0).name);
            Assert.True(GameManager.Instance.SessionData.leftCampaignToPlayGame);
            Assert.NotEmpty(client.MatchesClient.currentMatchId);
            Assert.True(client.GetActiveCharacterStaminaQuantity() < stamina);
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));

            // A quit from its pause menu leaves the onboarding's first step (the mission) undone.
            MissionTests.InLevel();
            StartupScenes.Click(MissionTests.Pause(), "QuitButton");
            // Waits for the scene, the transition and all pending requests to settle, so the
            // completed onboarding list is read only after the quit has been fully processed.
            Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "campaign_screen" && !TransitionManager.Instance.IsTransitioning && LucyRequestDispatcher.Instance.ClearOfAllRequests));
            Assert.DoesNotContain("onboardingFirstMission", OnboardingManager.Instance.CompletedOnboardingNames);
            Assert.True(MissionTests.Errors() == string.Empty, MissionTests.Errors());
        }
    }

    [Fact]
    public void TheLiveEventOnTheServersScheduleGivesTheLevelsEnemiesItsStatuses()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            Assert.True(StartupScenes.StartToLanding(server));

            // Single throws unless exactly one event is loaded, so the test expects exactly one
            // live event to be defined.
            CarnageEventData live = RulesManager.instance.GetAllOfType<CarnageEventData>().Single();
            Assert.Equal(live.enemyStatusNames, CarnageOnlineManager.Instance.GetAllActiveEventEnemyStatuses().Select(x => x.name));
        }
    }
}
