using System.Linq;
using carnage.client;
using Server;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// A PvP match as far as this tree wires it: the navigation screen with the player's PvP stats,
/// a battle type picked, opponents found for its cost, and a fight started on the battle node.
/// Nothing in the tree opens the navigation screen from the campaign (its button's handler is
/// empty), builds the PvP level or reports the match: the test pushes the screen as that button
/// would.
/// </summary>
public class PvPTests
{
    [Fact]
    public void ABattleTypePickedFindsOpponentsForItsCostAndAFightStartsAMatchOnTheBattleNode()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            string opponent = null;
            // The opponent is a friend, whose row shows their portrait.
            CampaignTests.ReturningPlayerAtCampaign(server, 0, () => opponent = SocialTests.Friend().PlayerClient.player.PlayerName);
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            int silver = client.GetCurrencyCount(GameConst.Currency.Soft);

            PvPNavigationScreen navigation = ScreenManager.Instance.PushScreen<PvPNavigationScreen>();
            Assert.True(StartupScenes.RunUntil(() => navigation.victoryPointsLabel.text == "0"));
            Assert.Equal("1", navigation.rankLabel.text);

            UICamera.Notify(navigation.transform.Find("BattleSelection/battleRandomByPower").gameObject, "OnClick", null);
            PvPFindOpponentScreen opponents = Assert.IsType<PvPFindOpponentScreen>(ScreenManager.Instance.GetTopScreen());
            Assert.True(StartupScenes.RunUntil(() => opponents.GetComponentsInChildren<PvPOpponentSelectionItem>().Length == 1));
            PvPOpponentSelectionItem row = opponents.GetComponentInChildren<PvPOpponentSelectionItem>();
            Assert.Equal(opponent, row.playerName.text);
            Assert.NotNull(row.avatar.GetElement<UITexture>("AVATAR").mainTexture);
            Assert.Equal(silver - 20, client.GetCurrencyCount(GameConst.Currency.Soft));

            UICamera.Notify(row.transform.Find("FightButton").gameObject, "OnClick", null);
            Assert.True(StartupScenes.RunUntil(() => GameManager.Instance.GetNextSceneName() == "pvp_gameplay_screen"));
            Assert.Equal("Node_Battle_1", GameManager.Instance.SessionData.currentNode.name);
            Assert.NotEmpty(client.MatchesClient.currentMatchId);
            Assert.True(MissionTests.Errors() == string.Empty, MissionTests.Errors());
        }
    }
}
