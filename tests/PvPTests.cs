using System.Linq;
using carnage.client;
using online.client.bootstrap;
using online.common.services.relation;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// A PvP match as the program runs it: the campaign's PvP button opens the navigation screen with
/// the player's standing, a battle type picked and its battle button list its opponents (found for
/// its cost, refused when it can't be paid, or the friends who have fought; the list closes again),
/// and a fight started on the battle node is played in the PvP scene until a fighter dies (shot by
/// the player's taps, or by the opponent's own gear); the match is reported, and its results lead
/// back to the campaign, which shows the new standing, and whose back button leaves.
/// </summary>
public class PvPTests
{
    /// <summary>
    /// Opens PvP from the campaign: the navigation screen, once it shows the player's standing.
    /// </summary>
    static PvPNavigationScreen OpenPvP()
    {
        UICamera.Notify(GameObject.Find("PvPButton"), "OnClick", null);
        PvPNavigationScreen navigation = Assert.IsType<PvPNavigationScreen>(ScreenManager.Instance.GetTopScreen());
        Assert.True(StartupScenes.RunUntil(() => navigation.victoryPointsLabel.text != string.Empty));
        return navigation;
    }

    /// <summary>
    /// Picks the battle type, which shows it selected, and presses its battle button: the
    /// opponent list.
    /// </summary>
    static PvPFindOpponentScreen Opponents(PvPNavigationScreen navigation, string battleType)
    {
        PvPBattleSelectionItem battle = navigation.transform.Find("BattleSelection/" + battleType).GetComponent<PvPBattleSelectionItem>();
        StartupScenes.Click(battle.gameObject);
        Assert.True(battle.selectedState.activeSelf);
        StartupScenes.Click(battle, "BattleButton");
        return Assert.IsType<PvPFindOpponentScreen>(ScreenManager.Instance.GetTopScreen());
    }

    /// <summary>
    /// Picks the battle type: the row of the user's opponent once listed.
    /// </summary>
    static PvPOpponentSelectionItem Opponent(PvPNavigationScreen navigation, string battleType, string userId)
    {
        PvPFindOpponentScreen opponents = Opponents(navigation, battleType);
        PvPOpponentSelectionItem row = null;
        Assert.True(StartupScenes.RunUntil(() => (row = opponents.GetComponentsInChildren<PvPOpponentSelectionItem>().FirstOrDefault(x => x.opponentDTO.userid.ToString() == userId)) != null), MissionTests.Errors());
        return row;
    }

    /// <summary>
    /// Fights the row's opponent, once the fight is on, until the loser dies: the player taps the
    /// fight's shoot panel until she falls, or stands in her fire. The results.
    /// </summary>
    static PvPPostGameResultsScreen Fight(PvPOpponentSelectionItem row, bool playerDies)
    {
        UICamera.Notify(row.transform.Find("FightButton").gameObject, "OnClick", null);
        Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "pvp_gameplay_screen" && !TransitionManager.Instance.IsTransitioning
            && Time.timeScale > 0), MissionTests.Errors());
        GameObject panel = ScreenManager.Instance.GetTopScreen().transform.Find("PlayerHUD/ShootPanel").gameObject;
        Vector2 right = new Vector2(Screen.width * 0.75f, Screen.height * 0.5f);
        Assert.True(StartupScenes.RunUntil(() =>
        {
            if (!playerDies)
            {
                EasyTouch.Touch(right, right, panel);
            }
            return ScreenManager.Instance.GetTopScreen() is PvPPostGameResultsScreen;
        }), MissionTests.Errors());
        return (PvPPostGameResultsScreen)ScreenManager.Instance.GetTopScreen();
    }

    [Fact]
    public void AWonFightIsReportedWithTheStandingTheCampaignShowsAndAFriendWhoFindsTheWinnerLosesToThem()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CarnageClient opponent = null;
            // The opponent is a friend, whose row shows their portrait. The player has the silver
            // for the Service Rifle and one search, and wears the rifle, bought in the inventory.
            CampaignScreenContext campaign = CampaignTests.ReturningPlayerAtCampaign(server, 0, () => opponent = SocialTests.Friend(), 57);
            InventoryScreen inventory = InventoryTests.OpenInventory(campaign);
            InventoryTests.Buy(inventory, "Service Rifle");
            InventoryTests.Drag(InventoryTests.Item(inventory, "rifle_basic"), "weapon", 0);
            InventoryTests.Close(inventory);
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            int silver = client.GetCurrencyCount(GameConst.Currency.Soft);

            PvPNavigationScreen navigation = OpenPvP();
            Assert.Equal("0", navigation.victoryPointsLabel.text);
            // The friend has never fought: the friend battle lists nobody, and its list is closed.
            PvPFindOpponentScreen friends = Opponents(navigation, "battleFriend");
            Assert.Empty(friends.GetComponentsInChildren<PvPOpponentSelectionItem>());
            StartupScenes.Click(friends, "CloseButton");
            Assert.Same(navigation, ScreenManager.Instance.GetTopScreen());
            PvPOpponentSelectionItem row = Opponent(navigation, "battleRandomByPower", opponent.UserId);
            Assert.Equal(opponent.PlayerClient.player.PlayerName, row.playerName.text);
            Assert.NotNull(row.avatar.GetElement<UITexture>("AVATAR").mainTexture);
            Assert.Equal(silver - 20, client.GetCurrencyCount(GameConst.Currency.Soft));

            PvPPostGameResultsScreen results = Fight(row, false);
            Assert.Equal(new[] { "VICTORY", "10" }, new[] { results.resultLabel.text, results.victoryPointsLabel.text });
            // Play stands still while the results show: the winner does not run on to the end.
            Vector3 at = LevelManager.Instance.MainPlayer.go.transform.position;
            for (int i = 0; i < 900; i++)
            {
                EngineLoop.Frame();
            }
            Assert.Equal(at, LevelManager.Instance.MainPlayer.go.transform.position);
            Assert.Same(results, ScreenManager.Instance.GetTopScreen());
            UICamera.Notify(results.transform.Find("ContinueButton").gameObject, "OnClick", null);
            Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "campaign_screen" && !TransitionManager.Instance.IsTransitioning
                && ScreenManager.Instance.GetTopScreen() is PvPNavigationScreen));
            navigation = (PvPNavigationScreen)ScreenManager.Instance.GetTopScreen();
            Assert.True(StartupScenes.RunUntil(() => navigation.victoryPointsLabel.text == "10"));
            Assert.Equal("1", navigation.rankLabel.text);
            // Another search, which the player can't pay, is refused: a dialog says so.
            Opponents(navigation, "battleRandomByPower");
            Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is UIDialogScreen));
            Assert.Equal("Not enough currency", ((UIDialogScreen)ScreenManager.Instance.GetTopScreen()).m_titleLabel.text);
            StartupScenes.Click(ScreenManager.Instance.GetTopScreen().GetComponentInChildren<UIButton>().gameObject);
            Assert.Same(navigation, ScreenManager.Instance.GetTopScreen());
            Assert.True(MissionTests.Errors() == string.Empty, MissionTests.Errors());

            // A friend of the winner finds them in a search, armed, and loses to them; back at the
            // campaign's PvP, the friend battle lists them with their standing.
            string winner = client.UserId;
            string winnerName = client.PlayerClient.player.PlayerName;
            CampaignTests.ReturningPlayerAtCampaign(server, 0, () =>
                ServerTests.Answer(CarnageOnlineManager.Instance.Client.RelationClient.Add(long.Parse(winner), (long)RelationBuiltinTypes.Friend)));
            results = Fight(Opponent(OpenPvP(), "battleRandomByPower", winner), true);
            Assert.Equal(new[] { "DEFEAT", "0" }, new[] { results.resultLabel.text, results.victoryPointsLabel.text });
            UICamera.Notify(results.transform.Find("ContinueButton").gameObject, "OnClick", null);
            Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "campaign_screen" && !TransitionManager.Instance.IsTransitioning
                && ScreenManager.Instance.GetTopScreen() is PvPNavigationScreen));
            navigation = (PvPNavigationScreen)ScreenManager.Instance.GetTopScreen();
            row = Opponent(navigation, "battleFriend", winner);
            Assert.Equal(new[] { winnerName, "10", "WIN: 1" }, new[] { row.playerName.text, row.victoryPoints.text, row.pvpWin.text });
            // The list closed, the back button leaves the campaign's PvP for the campaign.
            StartupScenes.Click(ScreenManager.Instance.GetTopScreen(), "CloseButton");
            StartupScenes.Click(ScreenManager.Instance.GetTopScreen(), "BackButton");
            Assert.IsType<CampaignScreenContext>(ScreenManager.Instance.GetTopScreen());
            Assert.True(MissionTests.Errors() == string.Empty, MissionTests.Errors());
        }
    }
}
