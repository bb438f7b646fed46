/*
 * Drives the inventory screen through its buttons, drags and popups against a local GameServer,
 * then compares the client's item, slot and currency lists with what the screen did. Each test
 * reaches the campaign hub through AtCampaign, opens the screen with OpenInventory, acts through
 * Buy, Item, Drag and PressOk, and ends with Close, which waits until the request dispatcher is
 * idle and every owned item has an id above zero. Where a test then runs the player client's start
 * request through ServerTests.Answer, the checks after it read the client's lists as they stand
 * after that answer. Every helper finds the screen and client through the shared ScreenManager,
 * CarnageOnlineManager and RulesManager singletons, and every test ends by asserting
 * StartupScenes.Errors is empty.
 */
using System;
using System.Linq;
using carnage.client;
using carnage.client.unity;
using online.common.services.itemtx;
using Rules;
using Server;
using TalviNia;
using TalviNia.Store;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The inventory screen as the program runs it: the campaign hub's inventory button pushes it for
/// a returning player, its store list sells wargear and opens supply caches, gear is dragged onto
/// the character, upgraded and sold, and pages of slots are bought; what the screen did goes to
/// the server when it closes (or at once, for a cache, a sale or a page).
/// </summary>
public class InventoryTests
{
    /// <summary>
    /// A returning player who won the first mission with the stars and silver given (and did what
    /// the test does meanwhile), on the campaign hub with its star rewards collected.
    /// </summary>
    internal static CampaignScreenContext AtCampaign(GameServer server, int stars, int silver, Action meanwhile = null)
    {
        // Silver is passed after meanwhile here, the reverse of this method's own parameter order.
        // The popup is popped after the star rewards are collected, so the hub is on top when the
        // caller's next click lands.
        CampaignScreenContext campaign = CampaignTests.ReturningPlayerAtCampaign(server, stars, meanwhile, silver);
        CampaignTests.CollectStarRewards();
        ScreenManager.Instance.PopScreen<DailyRewards_DaysPopup>();
        return campaign;
    }

    /// <summary>
    /// The hub's inventory button pressed.
    /// </summary>
    internal static InventoryScreen OpenInventory(CampaignScreenContext campaign)
    {
        StartupScenes.Click(campaign, "InventoryButton");
        // IsType both checks and casts: the test fails if the button put any other screen on top.
        return Assert.IsType<InventoryScreen>(ScreenManager.Instance.GetTopScreen());
    }

    static CarnageClient Client
    {
        // Read on each use, so every helper sees the client the online manager holds at that
        // moment.
        get { return CarnageOnlineManager.Instance.Client; }
    }

    /// <summary>
    /// Presses the OK button of the popup on top, once it has started.
    /// </summary>
    internal static void PressOk()
    {
        EngineLoop.Frame();
        // IsAssignableFrom accepts any Popup subclass, so this serves the gold offer, the
        // clear-cache confirmation and other popups alike.
        StartupScenes.Click(Assert.IsAssignableFrom<Popup>(ScreenManager.Instance.GetTopScreen()).Ok.gameObject);
    }

    /// <summary>
    /// Presses the buy button of the store list's item of that name.
    /// </summary>
    internal static void Buy(InventoryScreen inventory, string itemName)
    {
        // Store list items are matched by their display name, such as "Service Rifle", while Item
        // below matches wargear names such as "rifle_basic"; First throws when no list item has
        // the name.
        StoreRewardItemModule item = inventory.GetComponentsInChildren<StoreRewardItemModule>().First(x => x.name == itemName);
        StartupScenes.Click(item.transform.Find("buy_button").gameObject);
    }

    /// <summary>
    /// The inventory's item of that wargear, as the grid shows it.
    /// </summary>
    internal static InventoryItemModule Item(InventoryScreen inventory, string wargearName)
    {
        // Grid modules with no item are skipped; Single throws when the wargear is absent or shown
        // twice, so each test keeps at most one of a kind.
        return inventory.GetComponentsInChildren<InventoryItemModule>().Single(x => x.Item != null && x.name == wargearName);
    }

    /// <summary>
    /// Drags the item onto a cell of the slot of that name, as a finger does.
    /// </summary>
    internal static void Drag(InventoryItemModule item, string slotName, int cell)
    {
        UICamera.Notify(item.gameObject, "OnDragStart", null);
        // The hovered object is set between the two notifications, so the drop ends over child
        // cell of the slot's handle; cell 5 of the inventory slot in the first test is read back
        // as itemSlotSequence 5.
        UICamera.hoveredObject = InventoryComponentHandler.GetHandle(slotName).transform.GetChild(cell).gameObject;
        UICamera.Notify(item.gameObject, "OnDragEnd", null);
    }

    /// <summary>
    /// Closes the screen with its back button (the large one, which the store list shows) and waits for the server to take what it did.
    /// </summary>
    internal static void Close(InventoryScreen inventory)
    {
        // The large back button is pressed when active, otherwise the small one.
        StartupScenes.Click(inventory.transform.Find("BackButtonLg").gameObject.activeSelf ? inventory.transform.Find("BackButtonLg").gameObject : inventory.transform.Find("BackButton").gameObject);
        // RunUntil gives false when the condition never holds, which fails the test instead of
        // hanging it.
        Assert.True(StartupScenes.RunUntil(() => LucyRequestDispatcher.Instance.ClearOfAllRequests && Client.GetActiveCharacterOwnedItems().All(x => x.id > 0)));
    }

    [Fact]
    public void WargearMovedToAnotherCellAndThenOntoItsSlotIsWornTillDraggedOffAndTheServerKeepsEach()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            // One star and 1000 silver, enough to buy the rifle in silver.
            CampaignScreenContext campaign = AtCampaign(server, 1, 1000);
            InventoryScreen inventory = OpenInventory(campaign);
            Buy(inventory, "Service Rifle");
            InventoryItemModule rifle = Item(inventory, "rifle_basic");

            // Moved first within the inventory to cell 5, then onto the weapon slot, so both kinds
            // of move are saved in one close.
            Drag(rifle, InventoryScreen.InventorySlotName, 5);
            Assert.Equal(InventoryScreen.InventorySlotName, rifle.GetCurrentSlot().GetSlotName());
            Assert.Equal(5, rifle.Item.itemSlotSequence);
            Drag(rifle, "weapon", 0);

            Assert.Equal("weapon", rifle.GetCurrentSlot().GetSlotName());
            WargearManager worn = GameManager.Instance.SessionData.InventoryPlayerObject.wargearManager;
            Assert.Equal(new[] { "rifle_basic" }, worn.equippedGear.Select(x => x.desc.name));
            Close(inventory);
            // Single checks that exactly one item is worn, and its slot id must be the weapon
            // slot's; the inventory list is then empty, since the worn rifle is not listed there.
            ItemInstanceDTO equipped = Client.GetActiveCharacterEquippedItems().Single();
            Assert.Equal(Client.GetItemSlotDTO("weapon").id, equipped.itemSlot_id);
            Assert.Empty(Client.GetActiveCharacterInventoryItems());

            // Taken off again: dragged from its slot back into the inventory.
            inventory = OpenInventory(campaign);
            rifle = Item(inventory, "rifle_basic");
            Drag(rifle, InventoryScreen.InventorySlotName, 0);
            Assert.Equal(InventoryScreen.InventorySlotName, rifle.GetCurrentSlot().GetSlotName());
            Close(inventory);
            // The player client's start request is answered before the checks, so the lists read
            // below are those that follow that answer.
            ServerTests.Answer(Client.PlayerClient.Start(null));
            Assert.Empty(Client.GetActiveCharacterEquippedItems());
            // The same instance id as when worn: taking it off moves the item rather than
            // replacing it.
            Assert.Equal(equipped.id, Client.GetActiveCharacterInventoryItems().Single().id);
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void AnUpgradeAndASaleArePaidAtTheirPricesAndTheServerAgrees()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            InventoryScreen inventory = OpenInventory(AtCampaign(server, 1, 1000));
            Buy(inventory, "Service Rifle");
            Buy(inventory, "Combat Blade");
            // Silver is read after both purchases, so only the upgrade and the sale change it from
            // here.
            int silver = Client.GetCurrencyCount(GameConst.Currency.Soft);
            InfoPanel info = inventory.GetComponentInChildren<InfoPanel>();

            Drag(Item(inventory, "rifle_basic"), "weapon", 0);
            // The rifle is selected so the info panel's upgrade button acts on it; the blade is
            // then selected and sold through the confirmation popup.
            StartupScenes.Click(Item(inventory, "rifle_basic").gameObject);
            StartupScenes.Click(info.transform.Find("upgrade_item_button").gameObject);
            StartupScenes.Click(Item(inventory, "blade_basic").gameObject);
            StartupScenes.Click(info.transform.Find("sell").gameObject);
            StartupScenes.Click(Assert.IsType<SellConfirmationPopup>(ScreenManager.Instance.GetTopScreen()), "SellButton");
            // Taken off while the sale is on its way: the move goes with the next save.
            Drag(Item(inventory, "rifle_basic"), InventoryScreen.InventorySlotName, 0);
            // Waits until every owned item is the rifle, that is until the blade's sale has been
            // taken off the list.
            Assert.True(StartupScenes.RunUntil(() => Client.GetActiveCharacterOwnedItems().All(x => x.GetWargear().name == "rifle_basic")));
            Close(inventory);
            ServerTests.Answer(Client.PlayerClient.Start(null));
            Assert.Empty(Client.GetActiveCharacterEquippedItems());

            Wargear rifle = RulesManager.instance.GetByName<Wargear>("rifle_basic");
            Wargear blade = RulesManager.instance.GetByName<Wargear>("blade_basic");
            // One upgrade from level 1 gives 2.
            Assert.Equal(2, Client.GetActiveCharacterOwnedItems().Single().level);
            // Expected silver is the silver before, minus the level 1 upgrade price of the rifle,
            // plus the level 1 sell price of the blade.
            Assert.Equal(silver - ItemLogic.GenerateItemUpgradePrice(1, GameConst.Currency.Soft, rifle) + ItemLogic.GenerateItemSellPrice(1, GameConst.Currency.Soft, blade),
                Client.GetCurrencyCount(GameConst.Currency.Soft));
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void WargearThePlayerCannotPayInSilverIsOfferedForGoldAndWithoutTheGoldTheStoreOpens()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            // Three stars and no silver, so wargear can only be paid in gold; the range check
            // makes sure the gold covers the heavy rifle's price.
            InventoryScreen inventory = OpenInventory(AtCampaign(server, 3, 0));
            Wargear heavyRifle = RulesManager.instance.GetByName<Wargear>("rifle_heavy");
            int gold = Client.GetCurrencyCount(GameConst.Currency.Hard);
            Assert.InRange(ItemLogic.GenerateItemPrice(1, heavyRifle, GameConst.Currency.Hard).Amount, 1, gold);

            Buy(inventory, "Heavy Rifle");
            // OK accepts the gold offer, after which the heavy rifle is in the inventory.
            PressOk();
            Assert.Equal(new[] { "rifle_heavy" }, Client.GetActiveCharacterInventoryItems().Select(x => x.GetWargear().name));
            Buy(inventory, "Plate Armour");
            // With the gold spent on the heavy rifle, OK on this offer opens the real money store
            // instead of buying.
            PressOk();

            Assert.IsType<RealMoneyStoreScreen2>(ScreenManager.Instance.GetTopScreen());
            // Waits for the server to give the heavy rifle an id above zero, then checks gold fell
            // by exactly its price.
            Assert.True(StartupScenes.RunUntil(() => LucyRequestDispatcher.Instance.ClearOfAllRequests && Client.GetActiveCharacterInventoryItems().Single().id > 0));
            Assert.Equal(gold - ItemLogic.GenerateItemPrice(1, heavyRifle, GameConst.Currency.Hard).Amount, Client.GetCurrencyCount(GameConst.Currency.Hard));
            Assert.Empty(StartupScenes.Errors);
        }
    }

    /// <summary>
    /// Opens the cache the inventory's store list shows and waits for its finds.
    /// </summary>
    static StoreRewardItemModule[] OpenCache(InventoryScreen inventory)
    {
        StartupScenes.Click(inventory.GetComponentInChildren<SupplyCacheModule>().transform.Find("open_button").gameObject);
        // Waits until the static openCache flag is cleared and the store list shows items again.
        Assert.True(StartupScenes.RunUntil(() => !InventoryScreen.openCache && inventory.GetComponentsInChildren<StoreRewardItemModule>().Any()));
        return inventory.GetComponentsInChildren<StoreRewardItemModule>();
    }

    [Fact]
    public void ASupplyCacheOpenedInTheInventoryOffersItsFindsForFreeAndTheNextOnlyItsOwn()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignScreenContext campaign = AtCampaign(server, 1, 1000);
            StartupScenes.Click(campaign, "m_storeButton");
            UIScreen store = ScreenManager.Instance.GetTopScreen();
            StartupScenes.Click(store, "supplyCaches");
            // Two crude caches are bought one at a time, waiting each time until the unopened
            // count reaches i (1, then 2).
            for (int i = 1; i <= 2; i++)
            {
                StartupScenes.Click(store, "crudeCache");
                Assert.True(StartupScenes.RunUntil(() => Client.GetActiveCharacterUnopenedSupplyCaches().Count() == i));
            }
            StartupScenes.Click(store, "CloseButton");
            InventoryScreen inventory = OpenInventory(campaign);
            int silver = Client.GetCurrencyCount(GameConst.Currency.Soft);

            UIPopupList categories = inventory.GetComponentInChildren<PopulateStorePopupList>().categoryPopupList;
            // The category list is set to its last entry before the cache module is looked up in
            // the store list.
            categories.value = categories.items.Last();
            StoreRewardItemModule find = OpenCache(inventory).First();
            // A find from a cache is offered at a price of 0.
            Assert.Equal(0, find.StoreItem.Price.Amount);
            Buy(inventory, find.name);
            // Clearing and confirming discards the first cache's other finds and lets OpenCache
            // open the second, whose list must hold exactly the cache's lootOnDestruction count.
            StartupScenes.Click(inventory, "Clear Supply Cache Button");
            PressOk();
            Assert.Equal(RulesManager.instance.GetByName<Wargear>("crudeCache").lootOnDestruction.count, OpenCache(inventory).Length);
            Close(inventory);

            // Only the one find taken is kept, both caches are used up, and silver is unchanged
            // since the find cost nothing.
            Assert.Equal(find.StoreItem.Wargear, Client.GetActiveCharacterInventoryItems().Single().GetWargear());
            Assert.Empty(Client.GetActiveCharacterUnopenedSupplyCaches());
            Assert.Equal(silver, Client.GetCurrencyCount(GameConst.Currency.Soft));
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void APageOfSlotsBoughtWithGoldOpensOnceTheServerAddsItAndWithoutTheGoldTheStoreOpens()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            InventoryScreen inventory = OpenInventory(AtCampaign(server, 3, 0));
            InventoryPageActivator[] pages = inventory.GetComponentsInChildren<InventoryPageActivator>();
            int size = Client.GetActiveCharacterInventorySize();
            int gold = Client.GetCurrencyCount(GameConst.Currency.Hard);
            // The second page starts locked, with its purchase button showing.
            Assert.True(pages[1].PurchaseMeButton.activeSelf);

            StartupScenes.Click(pages[1].PurchaseMeButton);
            StartupScenes.Click(Assert.IsType<InventoryFullPopup>(ScreenManager.Instance.GetTopScreen()), "PurchaseButton");
            Assert.True(StartupScenes.RunUntil(() => !pages[1].PurchaseMeButton.activeSelf));
            // The size grows by one page of slots, and the cost is worked out from the size before
            // the purchase.
            Assert.Equal(size + GameTuningData.Get().inventoryTuning.inventorySlotsPerPage, Client.GetActiveCharacterInventorySize());
            Assert.Equal(gold - ItemLogic.GetInventoryExpansionCost(size), Client.GetCurrencyCount(GameConst.Currency.Hard));

            // The first page took the gold, so buying the third page opens the real money store
            // and the page stays locked.
            StartupScenes.Click(pages[2].PurchaseMeButton);
            StartupScenes.Click(Assert.IsType<InventoryFullPopup>(ScreenManager.Instance.GetTopScreen()), "PurchaseButton");
            Assert.IsType<RealMoneyStoreScreen2>(ScreenManager.Instance.GetTopScreen());
            Assert.True(pages[2].PurchaseMeButton.activeSelf);
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void AMissionsRewardWaitingInTheRewardSlotJoinsTheInventoryWhenTheScreenOpens()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            // The match won meanwhile leaves a reward item waiting before the hub is reached.
            CampaignScreenContext campaign = AtCampaign(server, 1, 0, () => ServerTests.WinMatch(Client, 0, 1, 1));
            ItemInstanceDTO reward = Client.GetActiveCharacterRewardItemDTOs().Single();

            InventoryScreen inventory = OpenInventory(campaign);

            // Opening the screen empties the reward list and shows the same item instance, by id,
            // in the grid.
            Assert.Empty(Client.GetActiveCharacterRewardItemDTOs());
            Assert.Equal(reward.id, Item(inventory, reward.GetWargear().name).Item.id);
            Close(inventory);
            ServerTests.Answer(Client.PlayerClient.Start(null));
            Assert.Equal(reward.id, Client.GetActiveCharacterInventoryItems().Single().id);
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void TheWarningOfAFullInventoryBeforeAMissionOffersToExpandItInTheInventory()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            AtCampaign(server, 1, 0);
            InventoryOverLimitPopup warning = ScreenManager.Instance.PushScreen<InventoryOverLimitPopup>();
            // Pushed directly and marked as shown from the campaign, so the expand button checked
            // next is in the state that case gives it.
            warning.ShownFrom(InventoryOverLimitPopup.InventoryOverLimitShownFrom.InventoryOverLimitCampaign);

            Assert.True(warning.transform.Find("m_expandButton").GetComponent<UIButton>().enabled);
            StartupScenes.Click(warning, "m_expandButton");

            Assert.IsType<InventoryScreen>(ScreenManager.Instance.GetTopScreen());
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void AnAugmentorFoundIsAttachedToARiflesSlotAndUpgradedThereAndTheServerKeepsIt()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignScreenContext campaign = AtCampaign(server, 1, 1000, () => ServerTests.WinMatch(Client, 0, 1, 2));
            InventoryScreen inventory = OpenInventory(campaign);
            Buy(inventory, "Service Rifle");
            StartupScenes.Click(Item(inventory, "rifle_basic").gameObject);

            StartupScenes.Click(inventory.GetComponentInChildren<InventoryAugmentorButton>().gameObject);
            // Picking the popup's first icon attaches it and closes the popup, so the inventory is
            // the top screen again.
            StartupScenes.Click(Assert.IsType<AttachAugmentorPopup>(ScreenManager.Instance.GetTopScreen()).GetComponentInChildren<InventoryItemIcon>().gameObject);
            Assert.Same(inventory, ScreenManager.Instance.GetTopScreen());
            Close(inventory);

            ServerTests.Answer(Client.PlayerClient.Start(null));
            ItemInstanceDTO rifle = Client.GetActiveCharacterInventoryItems().Single();
            ItemInstanceDTO scope = Client.GetAugmentorItems().Single();
            // The link is kept on both sides: the rifle lists the scope's id and the scope names
            // the rifle.
            Assert.Equal(scope.id, rifle.GetMetaData().wargearMeta.augmentors[0]);
            Assert.Equal(rifle.id, scope.GetMetaData().augmentorMeta.attachedTo);
            int rank = scope.level;

            inventory = OpenInventory(campaign);
            StartupScenes.Click(Item(inventory, "rifle_basic").gameObject);
            StartupScenes.Click(inventory.GetComponentInChildren<InventoryAugmentorButton>().gameObject);
            UpgradeAugmentorPopup upgrade = Assert.IsType<UpgradeAugmentorPopup>(ScreenManager.Instance.GetTopScreen());
            int silver = Client.GetCurrencyCount(GameConst.Currency.Soft);
            // The price is worked out from the rank the client held after the last answer, and the
            // popup's cost label must show the same number.
            int price = ItemLogic.GenerateAugmentorUpgradePrice(rank, RulesManager.instance.GetByName<Augmentor>("scopeBasic"));
            Assert.Equal(price.ToString(), upgrade.transform.Find("m_costLabel").GetComponent<UILabel>().text);
            StartupScenes.Click(upgrade, "UpgradeButton");
            Close(inventory);
            ServerTests.Answer(Client.PlayerClient.Start(null));
            // One upgrade raises the rank by 1 and takes exactly that price in silver.
            Assert.Equal(rank + 1, Client.GetAugmentorItems().Single().level);
            Assert.Equal(silver - price, Client.GetCurrencyCount(GameConst.Currency.Soft));
            Assert.Empty(StartupScenes.Errors);
        }
    }
}
