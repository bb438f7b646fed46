using System;
using System.Linq;
using carnage.client;
using carnage.common.services.players;
using online.client.bootstrap;
using Rules;
using Server;
using TalviNia.Gifting;
using TalviNia.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// The store and gifts after start-up as the program runs it against the backend
/// stand-in: the player start has set up the store (IAPManager) and the gifting system (with the
/// gifts received), and the landing screen is up. Other players are made with clients of their
/// own.
/// </summary>
public class StoreTests
{
    [Fact]
    public void ACacheBoughtInTheStoreWithTheGamesCurrencyTakesItsPriceAndJoinsTheItems()
    {
        using (StartUp())
        {
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            ServerTests.WinMatch(client, 1000, 1);
            Wargear cache = RulesManager.instance.GetByName<Wargear>("crudeCache");
            long cacheDef = CarnTxUtil.GetWargearTxId(cache.id);
            int silver = client.GetCurrencyCount(GameConst.Currency.Soft);

            RealMoneyStoreScreen2 store = ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>();
            store.Setup(Singleton<IAPManager>.Instance.getTabbedStoreCatalogs(), 0);
            StartupScenes.Click(store, "supplyCaches");
            StartupScenes.Click(store, cache.name);

            // The tile hears the purchase went through, and plays the buy sound.
            Assert.True(StartupScenes.RunUntil(() => UnityEngine.Object.FindObjectsOfType<AudioObject>().Any(x => x.audioID == "sfx_buy")));
            Assert.Equal(silver - ItemLogic.GenerateItemPrice(client.ActiveCharacterLevel, cache, GameConst.Currency.Soft).Amount, client.GetCurrencyCount(GameConst.Currency.Soft));
            Assert.Equal(1, client.ItemTxClient.userItemInstanceCache.Values.Count(x => x.itemDef_id == cacheDef));
            Assert.Same(store, ScreenManager.Instance.GetTopScreen());
        }
    }

    [Fact]
    public void ThePlayerBarsStoreButtonOpensTheStoreOverTheHub()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignScreenContext campaign = InventoryTests.AtCampaign(server, 1, 0);

            StartupScenes.Click(campaign, "m_storeButton");

            RealMoneyStoreScreen2 store = Assert.IsType<RealMoneyStoreScreen2>(ScreenManager.Instance.GetTopScreen());
            Assert.Equal(Singleton<IAPManager>.Instance.getTabbedStoreCatalogs().Select(x => x.name), store.transform.Find("m_tabGrid").GetComponentsInChildren<UIButton>().Select(x => x.name));
            // Each tile of the first tab shows its item's name and its price at the player's level.
            Assert.Equal(new[] { "masterCache", ItemLogic.GenerateItemPrice(CarnageOnlineManager.Instance.Client.ActiveCharacterLevel, RulesManager.instance.GetByName<Wargear>("masterCache"), GameConst.Currency.Hard).Amount + " Hard" },
                store.transform.Find("m_itemGrid/masterCache").GetComponentsInChildren<UILabel>().Select(x => x.text));
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void ARealMoneyPurchaseEndsUnpaidAtTheBillingStandIn()
    {
        using (StartUp())
        {
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            long cacheDef = CarnTxUtil.GetWargearTxId(RulesManager.instance.GetByName<Wargear>("masterCache").id);
            int gold = client.GetCurrencyCount(GameConst.Currency.Hard);
            bool ended = false;
            Singleton<EventBus>.Instance.AddListener<RefreshPlayerBarEventArgs>((sender, args) => ended = true);
            RealMoneyStoreScreen2 store = ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>();
            store.Setup(Singleton<IAPManager>.Instance.getTabbedStoreCatalogs(), 0);

            // The first tab is the in-app purchase catalog, sold for real money.
            StartupScenes.Click(store, "masterCache");

            Assert.True(ended);
            Assert.Same(store, ScreenManager.Instance.GetTopScreen());
            Assert.Equal(gold, client.GetCurrencyCount(GameConst.Currency.Hard));
            Assert.DoesNotContain(client.ItemTxClient.userItemInstanceCache.Values, x => x.itemDef_id == cacheDef);
        }
    }

    [Fact]
    public void AGiftSentReachesTheReceiverWhoseGiftBackComesAtTheNextStartToBeCollected()
    {
        using (GameServer server = StartUp())
        {
            string me = CarnageOnlineManager.Instance.Client.UserId;
            IGiftingController gifting = GameAccountManager.Instance.GiftingController;
            RequestFactory friendFactory;
            CarnageClient friend = OtherPlayer(out friendFactory);
            GiftingController friendGifting = new GiftingController(friendFactory, friend.ItemTxClient);

            gifting.QueueSendGift(gifting.AllGiftInfo.GiftDefs.Keys.Single(), long.Parse(friend.UserId), false, "for you", null);
            gifting.ExecutePendingCommands();

            bool asking = false;
            Assert.True(StartupScenes.RunUntil(() =>
            {
                if (!asking)
                {
                    asking = true;
                    friendGifting.Start(info => asking = false, null);
                }
                return friendGifting.AllGiftInfo.GiftItems.Values.Any(gift => gift.Sender != null && gift.Sender.id == me);
            }));
            Assert.Equal("for you", friendGifting.AllGiftInfo.GiftItems.Values.Single().Gift.message);

            // The friend collects it and gives one back, which the player's next start brings.
            friendGifting.QueueCollectAndGiftBack(friendGifting.AllGiftInfo.GiftItems.Values.Single(), "thanks", null);
            friendGifting.ExecutePendingCommands();
            Assert.True(StartupScenes.RunUntil(() => friend.GetCurrencyCount(GameConst.Currency.Social) == 1));
            Assert.True(StartupScenes.StartToLanding(server, Environment.GetEnvironmentVariable("GAME_DATA_DIR")));
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            gifting = GameAccountManager.Instance.GiftingController;
            IGiftItem back = gifting.AllGiftInfo.GiftItems.Values.Single();
            Assert.Equal(new[] { friend.UserId, "thanks" }, new[] { back.Sender.id, back.Gift.message });
            int social = client.GetCurrencyCount(GameConst.Currency.Social);

            gifting.QueueCollectGift(back);
            gifting.ExecutePendingCommands();

            Assert.True(StartupScenes.RunUntil(() => gifting.AllGiftInfo.GiftItems.Count == 0));
            Assert.Equal(social + 1, client.GetCurrencyCount(GameConst.Currency.Social));
        }
    }

    /// <summary>
    /// Starts the server and the game up to the landing screen, with the store set up.
    /// </summary>
    internal static GameServer StartUp()
    {
        GameServer server = new GameServer(0).Start();
        StartupScenes.LoadGameLoader(server);
        Assert.True(StartupScenes.RunUntil(() => Application.loadedLevelName == "LandingScreen" && IAPManager.Exists && IAPManager.Instance.Initialized));
        return server;
    }

    /// <summary>
    /// Another player, new on the server, with a client (and its request factory) of its own made
    /// as the game makes its.
    /// </summary>
    internal static CarnageClient OtherPlayer(out RequestFactory factory)
    {
        RequestFactory game = CarnageOnlineManager.Instance.reqFactory;
        factory = new RequestFactory(Guid.NewGuid().ToString(), game.ClientType, game.ClientVersion, game.ServerUrl, game.HttpProvider, game.Logger, game.UseHttps);
        CarnageClient other = new CarnageClient(factory);
        ServerTests.Answer(other.AccountsClient.CreateUser());
        return other;
    }
}
