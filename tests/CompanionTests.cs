using System.Collections.Generic;
using carnage.client;
using carnage.common.services.carnmatch;
using carnage.common.services.players;
using online.common.services;
using online.common.services.matches;
using Rules;
using Server;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Choosing a companion for a mission, as far as this tree wires it: the companion panel
/// (CompanionSelectionLeaderboard) refreshed for the mission picked lists its friends' best and
/// the friends to pick from, and a choice is kept for that mission. Nothing in the tree refreshes
/// the panel, takes the player's own entry (OnPlayerDataReady), draws its rows or spawns the
/// companion chosen: the test does the first two as the panel's owner would.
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

            // The panel, its rows (of a class not in the tree) not drawn.
            CompanionSelectionLeaderboard panel = new GameObject("CompanionPanel").AddComponent<CompanionSelectionLeaderboard>();
            panel.m_CompanionLeaderboardGrid.gameObject.SetActive(false);
            LeaderboardEntry mine = null;
            bool ready = false;
            panel.OnPlayerDataReady = entry => { mine = entry; ready = true; };
            panel.Refresh();
            Assert.True(StartupScenes.RunUntil(() => panel.m_CompanionLeaderboardGrid.ItemsCount() == 4));

            // The friend's score tops the three rows (the player has none on this board: two empty
            // rows fill it), and the other friend is the one to pick.
            Assert.True(ready);
            Assert.Null(mine);
            Assert.True(panel.m_CompanionLeaderboardGrid.ContainsDataEntry(new LeaderboardEntry { userInfo = new UserInfo { id = friend.UserId } }));
            Assert.True(panel.m_CompanionLeaderboardGrid.ContainsDataEntry(new LeaderboardEntry { userInfo = new UserInfo { id = other.UserId } }));

            Singleton<EventBus>.Instance.Send(new OnCompanionWargearChoice { CustomCompanionInfo = new CompanionChoiceInfo() });
            Assert.Equal("Node_Ruins_1__1", GameManager.Instance.SessionData.CustomCompanionChoice.FullMissionName);
            Assert.True(MissionTests.Errors() == string.Empty, MissionTests.Errors());
        }
    }
}
