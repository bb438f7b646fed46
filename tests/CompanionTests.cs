using System.Collections.Generic;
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
/// Choosing a companion for a mission: the mission details popup's companion panel lists its
/// friends' best and the friends to pick, and a friend picked is kept for that mission. Nothing in
/// the tree spawns the companion chosen.
/// </summary>
public class CompanionTests
{
    [Fact]
    public void TheCompanionPanelListsTheMissionsTopFriendsAndTheFriendsToPickAndKeepsTheChoiceForTheMission()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CarnageClient friend = null;
            CarnageClient other = null;
            CampaignTests.ReturningPlayerAtCampaign(server, 0, () =>
            {
                // A friend who has played the mission on its first challenge, and one who has not.
                other = SocialTests.Friend();
                friend = SocialTests.Friend();
                Node node = RulesManager.instance.GetByName<Node>("Node_Ruins_1");
                ServerTests.Answer(friend.MatchesClient.StartMatch(node.id, node.name + "__1", "campaign", 0, new Dictionary<string, string>()));
                ServerTests.Answer(friend.MatchesClient.ReportMatchOutcome(friend.UserId, new LevelProgress { levelID = node.id }, MatchOutcome.Win, 300, new CarnEndOfMatchReport(), null, null, false, null));
            });
            UICamera.Notify(Object.FindObjectOfType<CampaignNodeButton>().gameObject, "OnClick", null);
            MissionDetailsPopup details = Assert.IsType<MissionDetailsPopup>(ScreenManager.Instance.GetTopScreen());

            // The friend's score tops the three rows (the player has none on this board: two empty
            // rows fill it), and the other friend is the one to pick.
            CompanionLeaderboardEntry[] rows = null;
            Assert.True(StartupScenes.RunUntil(() => (rows = details.GetComponentsInChildren<CompanionLeaderboardEntry>()).Length == 4));
            Assert.Equal(friend.UserId, rows[0].GetData().userInfo.id);
            Assert.Equal(other.UserId, rows[3].GetData().userInfo.id);

            UICamera.Notify(rows[3].gameObject, "OnClick", null);
            Assert.True(rows[3].IsSelected());
            Assert.Equal("Node_Ruins_1__1", GameManager.Instance.SessionData.CustomCompanionChoice.FullMissionName);
            Assert.True(MissionTests.Errors() == string.Empty, MissionTests.Errors());
        }
    }
}
