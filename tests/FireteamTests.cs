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

/// <summary>
/// Fireteams from the campaign hub as the program runs them against the backend stand-in. The
/// hub's fireteam button opens the fireteam screen only for an account linked with a social
/// platform, which no guest is (SocialTests shows where it sends a guest), so the tests set the
/// fireteam mode and push the screen as the button does for a linked account.
/// </summary>
public class FireteamTests
{
    [Fact]
    public void TheFireteamScreenShowsTheSlotsAndThePlayersNewMissionWhichPlayingStarts()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignTests.ReturningPlayerAtCampaign(server, 3);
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
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));
        }
    }

    [Fact]
    public void AFriendsStartedMissionIsOfferedToJoinAndPlayingItJoinsTheTeam()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            FireteamMissionDTO friends = null;
            CampaignTests.ReturningPlayerAtCampaign(server, 3, () =>
            {
                CarnageClient friend = SocialTests.Friend();
                friends = ServerTests.Answer(friend.FireteamClient.GetFireteamMissions(new long[0])).activeFireteams.Single();
                Node node = RulesManager.instance.GetByID<Node>(friends.mapId);
                Dictionary<string, string> meta = new Dictionary<string, string> { { MatchMetaKeys.FireteamId, friends.fireteamId.ToString() } };
                ServerTests.Answer(friend.MatchesClient.StartMatch(node.id, node.map, "fireteam", 0, meta));
            });
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            FireteamInfoScreen screen = OpenFireteams();

            screen.GetComponentsInChildren<FireteamSlotButton>()[1].ButtonClicked();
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

    /// <summary>
    /// What the hub's fireteam button does for a linked account: the fireteam mode, then the
    /// fireteam screen, up once its missions are in.
    /// </summary>
    static FireteamInfoScreen OpenFireteams()
    {
        Singleton<GameModeManager>.Instance.SetCurrentMode(RulesManager.Instance().GetByName<Rules.GameMode>("fireteamDefault"));
        FireteamInfoScreen screen = ScreenManager.Instance.PushScreen<FireteamInfoScreen>();
        Assert.True(StartupScenes.RunUntil(() => LucyRequestDispatcher.Instance.ClearOfAllRequests && screen.GetComponentsInChildren<FireteamMissionPrefab>().Length > 0));
        return screen;
    }
}
