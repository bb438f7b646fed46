using System;
using System.Collections.Generic;
using System.Linq;
using carnage.client;
using carnage.common.services.carnmatch;
using carnage.common.services.fireteam;
using Rules;
using Server;
using TalviNia;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Fireteams from the campaign hub as the program runs them against the backend stand-in. The
/// hub's fireteam button opens the fireteam screen once five stars have unlocked it, and only for
/// an account linked with a social platform (SocialTests links one and presses it), so the tests,
/// at three stars, set the fireteam mode and push the screen as the button does.
/// </summary>
public class FireteamTests
{
    [Fact]
    public void TheFireteamScreenShowsTheSlotsAndThePlayersNewMissionWhichPlayingStartsAndAbortingItCostsTheSkipGold()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            // Meanwhile the player won three more missions, which did the three sub-quests of the
            // timed quest, whose last reward is gold.
            CampaignTests.ReturningPlayerAtCampaign(server, 3, () =>
            {
                ServerTests.Answer(CarnageOnlineManager.Instance.Client.QuestsClient.RefreshTimedQuest());
                for (int i = 0; i < 3; i++)
                {
                    ServerTests.WinMatch(CarnageOnlineManager.Instance.Client, 0, 3);
                }
            });
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            FireteamInfoScreen screen = OpenFireteams();

            // The tuned three slots, the first for the player's own mission, and the fourth
            // waiting for its star reward.
            Assert.Equal(new[] { SlotAction.Create, SlotAction.Join, SlotAction.Join, SlotAction.Locked }, screen.GetComponentsInChildren<FireteamSlotButton>().Select(x => x.CurrentState));
            Assert.Equal(LocManager.Instance.GetLocString("fireteam_mission_create_id").ToUpper(), screen.m_descriptionLabel.text);
            FireteamMissionPrefab mission = screen.GetComponentsInChildren<FireteamMissionPrefab>().Single();
            UICamera.Notify(mission.gameObject, "OnClick", null);
            FireteamDescription description = screen.GetComponentInChildren<FireteamDescription>();
            Assert.Equal(LocManager.Instance.GetLocString("fireteam_btn_create_id").ToUpper(), description.playLabel.text);
            Assert.NotEmpty(description.missionObjective.text);

            UICamera.Notify(description.playButton.gameObject, "OnClick", null);

            Assert.True(StartupScenes.RunUntil(() => GameManager.Instance.GetNextSceneName() == "1. prototype_level"));
            FireteamMissionDTO started = ServerTests.Answer(client.FireteamClient.GetFireteamMissions(new long[0])).activeFireteams.Single();
            Assert.Equal(FireteamManager.Instance.CurrentMission.fireteamId, started.fireteamId);
            Assert.True(started.startDate.HasValue);

            // Escape pauses the mission, and the pause menu quits it: back at the hub, the
            // fireteam screen opens again with the mission running.
            MissionTests.InLevel();
            StartupScenes.Press(KeyCode.Escape);
            StartupScenes.Click(Assert.IsType<PauseMenuPopup>(ScreenManager.Instance.GetTopScreen()), "QuitButton");
            Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "campaign_screen" && !TransitionManager.Instance.IsTransitioning && LucyRequestDispatcher.Instance.ClearOfAllRequests));
            screen = OpenFireteams();
            Assert.Equal(SlotAction.InProgress, screen.GetComponentsInChildren<FireteamSlotButton>()[0].CurrentState);

            // Its abort costs the skip price in gold, as the player bar shows and the server keeps.
            int gold = client.GetCurrencyCount(GameConst.Currency.Hard);
            int left = gold - GameTuningData.Get().fireteamData.skipCost;
            UILabel shown = Object.FindObjectOfType<PlayerBarModule>().transform.Find("m_premiumCurrencyValueLabel").GetComponent<UILabel>();
            StartupScenes.Click(screen.GetComponentInChildren<FireteamDescription>().abortButton.gameObject);
            Assert.True(StartupScenes.RunUntil(() => !FireteamManager.Instance.IsValidKey(started.fireteamId) && shown.text == left.ToString()));
            Assert.True(MissionTests.Errors() == string.Empty, MissionTests.Errors());
            Assert.True(StartupScenes.StartToLanding(server, Environment.GetEnvironmentVariable("GAME_DATA_DIR")));
            Assert.Equal(left, CarnageOnlineManager.Instance.Client.GetCurrencyCount(GameConst.Currency.Hard));
        }
    }

    [Fact]
    public void AFriendsStartedMissionIsOfferedToJoinAndPlayingItJoinsTheTeam()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            FireteamMissionDTO friends = null;
            CampaignTests.ReturningPlayerAtCampaign(server, 3, () => friends = StartedMission(SocialTests.Friend()));
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            FireteamInfoScreen screen = OpenFireteams();

            StartupScenes.Click(screen.GetComponentsInChildren<FireteamSlotButton>()[1].Button.gameObject);
            FireteamMissionPrefab mission = screen.GetComponentsInChildren<FireteamMissionPrefab>().Single();
            UICamera.Notify(mission.gameObject, "OnClick", null);
            FireteamDescription description = screen.GetComponentInChildren<FireteamDescription>();
            Assert.Equal(LocManager.Instance.GetLocString("fireteam_btn_join_id").ToUpper(), description.playLabel.text);

            UICamera.Notify(description.playButton.gameObject, "OnClick", null);

            Assert.True(StartupScenes.RunUntil(() => GameManager.Instance.GetNextSceneName() == "1. prototype_level"));
            Assert.Equal(friends.fireteamId, FireteamManager.Instance.CurrentMission.fireteamId);
            FireteamMissionDTO joined = ServerTests.Answer(client.FireteamClient.GetFireteamMissions(new long[0])).activeFireteams.Single(x => !x.IsOwner());
            Assert.Equal(friends.fireteamId, joined.fireteamId);
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));
        }
    }

    [Fact]
    public void AbortingAMissionInProgressWithoutTheGoldItCostsOffersGoldAndKeepsTheMission()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            FireteamMissionDTO own = null;
            CampaignTests.ReturningPlayerAtCampaign(server, 3, () => own = StartedMission(CarnageOnlineManager.Instance.Client));
            FireteamInfoScreen screen = OpenFireteams();
            Assert.Equal(SlotAction.InProgress, screen.GetComponentsInChildren<FireteamSlotButton>()[0].CurrentState);
            FireteamDescription description = screen.GetComponentInChildren<FireteamDescription>();

            UICamera.Notify(description.abortButton.gameObject, "OnClick", null);

            Assert.Equal("popup_not_enough_gold_title", ((Popup)ScreenManager.Instance.GetTopScreen()).popupInfo.locTitleId);
            StartupScenes.RunUntil(() => LucyRequestDispatcher.Instance.ClearOfAllRequests);
            Assert.True(FireteamManager.Instance.IsValidKey(own.fireteamId));
            Assert.Contains(ServerTests.Answer(CarnageOnlineManager.Instance.Client.FireteamClient.GetFireteamMissions(new long[0])).activeFireteams, x => x.fireteamId == own.fireteamId);
        }
    }

    /// <summary>
    /// The player's own new mission, started on the server by a first match on it.
    /// </summary>
    static FireteamMissionDTO StartedMission(CarnageClient owner)
    {
        FireteamMissionDTO mission = ServerTests.Answer(owner.FireteamClient.GetFireteamMissions(new long[0])).activeFireteams.Single();
        Node node = RulesManager.instance.GetByID<Node>(mission.mapId);
        Dictionary<string, string> meta = new Dictionary<string, string> { { MatchMetaKeys.FireteamId, mission.fireteamId.ToString() } };
        ServerTests.Answer(owner.MatchesClient.StartMatch(node.id, node.map, "fireteam", 0, meta));
        return mission;
    }

    /// <summary>
    /// What the hub's fireteam button does for a linked account: the fireteam mode, then the
    /// fireteam screen, up once its slots have their missions.
    /// </summary>
    static FireteamInfoScreen OpenFireteams()
    {
        Singleton<GameModeManager>.Instance.SetCurrentMode(RulesManager.Instance().GetByName<Rules.GameMode>("fireteamDefault"));
        FireteamInfoScreen screen = ScreenManager.Instance.PushScreen<FireteamInfoScreen>();
        Assert.True(StartupScenes.RunUntil(() => LucyRequestDispatcher.Instance.ClearOfAllRequests && screen.GetComponentInChildren<FireteamSlotButton>().CurrentState != SlotAction.Locked));
        return screen;
    }
}
