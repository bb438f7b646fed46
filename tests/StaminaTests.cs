using System;
using System.Linq;
using carnage.client;
using Rules;
using Server;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Stamina as the campaign shows and spends it: the player bar's stamina and its refill for gold
/// (without the gold, the premium store), a mission refused for want of stamina, and the results
/// offering no retry without it.
/// </summary>
public class StaminaTests : IDisposable
{
    private readonly GameServer server = new GameServer(0).Start();

    public void Dispose()
    {
        server.Stop();
    }

    /// <summary>
    /// A player who has won the first mission with three stars comes back to the campaign and
    /// collects the star rewards (with gold among them).
    /// </summary>
    private void AtCampaignWithGold()
    {
        InventoryTests.AtCampaign(server, 3, 0);
        Assert.True(CarnageOnlineManager.Instance.Client.GetCurrencyCount(GameConst.Currency.Hard) > 0);
    }

    [Fact]
    public void ThePlayerBarShowsTheStaminaLeftAndItsButtonBuysARefillForGold()
    {
        AtCampaignWithGold();
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        StaminaBarModule bar = Object.FindObjectOfType<StaminaBarModule>();
        // The bar reads the stamina once a second.
        Assert.True(StartupScenes.RunUntil(() => bar.StaminaValue.text == "8/10"));
        Assert.True(bar.StaminaTimerValue.gameObject.activeSelf);
        int gold = client.GetCurrencyCount(GameConst.Currency.Hard);

        UICamera.Notify(bar.gameObject, "OnClick", null);
        StartupScenes.Click(Assert.IsType<PurchaseStaminaPopup>(ScreenManager.Instance.GetTopScreen()), "PurchaseButton");

        Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is CampaignScreenContext));
        Assert.Equal(10, client.GetActiveCharacterStaminaQuantity());
        Assert.True(client.GetCurrencyCount(GameConst.Currency.Hard) < gold);
        Assert.True(StartupScenes.RunUntil(() => bar.StaminaValue.text == "10/10"));
        Assert.True(MissionTests.Errors() == string.Empty, MissionTests.Errors());
    }

    [Fact]
    public void ARefillRefusedForWantOfGoldLeadsToThePremiumStore()
    {
        InventoryTests.AtCampaign(server, 1, 0);
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Assert.Equal(0, client.GetCurrencyCount(GameConst.Currency.Hard));

        UICamera.Notify(Object.FindObjectOfType<StaminaBarModule>().gameObject, "OnClick", null);
        StartupScenes.Click(Assert.IsType<PurchaseStaminaPopup>(ScreenManager.Instance.GetTopScreen()), "PurchaseButton");

        Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is RealMoneyStoreScreen2));
        Assert.Equal(8, client.GetActiveCharacterStaminaQuantity());
        Assert.True(MissionTests.Errors() == string.Empty, MissionTests.Errors());
    }

    [Fact]
    public void WithoutTheStaminaForIt_TheResultsOfferNoRetryAndTheNextStartOffersARefill()
    {
        // Three matches played elsewhere leave the stamina for one more mission.
        AtCampaignWithGold();
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        Node node = RulesManager.instance.GetByName<Node>("Node_Ruins_1");
        for (int i = 0; i < 3; i++)
        {
            ServerTests.Answer(client.MatchesClient.StartMatch(node.id, node.map, "campaign", 0, new System.Collections.Generic.Dictionary<string, string>()));
        }
        UICamera.Notify(Object.FindObjectOfType<CampaignNodeButton>().gameObject, "OnClick", null);
        StartupScenes.Click(Assert.IsType<MissionDetailsPopup>(ScreenManager.Instance.GetTopScreen()), "m_startButton");
        LevelEndPopup results = MissionTests.RunToTheEnd(MissionTests.InLevel());
        Assert.Equal(0, client.GetActiveCharacterStaminaQuantity());

        MissionTests.OnToTheStory(results);
        Assert.False(results.transform.Find("m_retryButton").gameObject.activeSelf);
        StartupScenes.Click(results, "NextButton");
        Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "campaign_screen" && !TransitionManager.Instance.IsTransitioning && LucyRequestDispatcher.Instance.ClearOfAllRequests));
        CampaignTests.CollectStarRewards();

        // The server refuses the next start; the refill offered says why, and once bought the
        // mission starts.
        UICamera.Notify(Object.FindObjectOfType<CampaignNodeButton>().gameObject, "OnClick", null);
        MissionDetailsPopup details = Assert.IsType<MissionDetailsPopup>(ScreenManager.Instance.GetTopScreen());
        StartupScenes.Click(details, "m_startButton");
        Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is PurchaseStaminaPopup));
        PurchaseStaminaPopup refill = (PurchaseStaminaPopup)ScreenManager.Instance.GetTopScreen();
        Assert.Equal(TalviNia.LocManager.Instance.GetLocString("StartMissionFailed_StaminaFailure"), refill.transform.Find("m_failReasonLabel").GetComponent<UILabel>().text);
        StartupScenes.Click(refill, "PurchaseButton");
        Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() == details));
        StartupScenes.Click(details, "m_startButton");
        MissionTests.InLevel();
        Assert.Equal(8, client.GetActiveCharacterStaminaQuantity());
        Assert.True(MissionTests.Errors() == string.Empty, MissionTests.Errors());
    }
}
