using System.Reflection;
using carnage.client.unity;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

/// <summary>
/// The campaign screen, built as its scene file would hold it, and the prefabs it and the front
/// end instantiate, dressed as their assets would be (the art and the wiring are missing). The
/// example and the tests both build it from here.
/// </summary>
static class CampaignScene
{
    public static void Register()
    {
        EngineLoop.RegisterScene("campaign_screen", BuildCampaignScreen);

        // The rarities' colours, which the session keeps from start-up on.
        RarityFrameColors rarityColors = ((GameObject)Resources.Load("Prefabs/RarityFrameColors")).AddComponent<RarityFrameColors>();
        rarityColors.nameColorEntries = new RarityFrameColors.ColorEntry[5];
        for (int i = 0; i < rarityColors.nameColorEntries.Length; i++)
        {
            rarityColors.nameColorEntries[i] = new RarityFrameColors.ColorEntry { ID = "rarity" + (i + 1), color = Color.white };
        }
        rarityColors.frameColorEntries = rarityColors.nameColorEntries;
        DressCampaignPrefabs(rarityColors);
        DressSocialPrefabs();
        DressPvPPrefabs();
        DressInventoryPrefabs();
        DressCharacterPrefabs();
    }

    /// <summary>
    /// The campaign screen: its camera and key light, its feature buttons, map marker and floor
    /// manager (with the two floors), the button that opens PvP, the star rewards panel that works
    /// for it, and the player bar.
    /// </summary>
    private static void BuildCampaignScreen()
    {
        CampaignScreenContext campaign = AddChild<CampaignScreenContext>(UIRoot().gameObject);
        campaign.transform.parent.gameObject.AddComponent<CarnageLeanplum>();
        CameraAndKeyLight();
        StarRewards starRewards = campaign.m_StarRewards;
        Object.DestroyImmediate(starRewards.campaignScreenContext.gameObject);
        starRewards.campaignScreenContext = campaign;
        Object.DestroyImmediate(starRewards.rarityColors.gameObject);
        starRewards.rarityColors = ((GameObject)Resources.Load("Prefabs/RarityFrameColors")).GetComponent<RarityFrameColors>();
        StarRewardsInProgress progress = starRewards.inProgress;
        progress.totalStarsLabel = AddChild<UILabel>(progress.gameObject);
        progress.previousTargetLabel = AddChild<UILabel>(progress.gameObject);
        progress.currentTargetLabel = AddChild<UILabel>(progress.gameObject);
        progress.starProgressSlider = AddChild<UISlider>(progress.gameObject);
        // A player's avatar on the map shows their portrait.
        AvatarModule avatar = campaign.m_avatarClusterPrefab.AddComponent<AvatarClusterModule>().m_avatarPrefab.AddComponent<AvatarModule>();
        AddChild<UITexture>(avatar.gameObject).name = "AVATAR";
        AddChild<MapMarkerContent>(campaign.gameObject);
        // A lore entry's node, which opens the codex at its entry.
        AddChild<CodexNode>(campaign.gameObject).CodexName = "codex_ruins";
        foreach (FeatureButton.FeatureType type in new[] { FeatureButton.FeatureType.Fireteam, FeatureButton.FeatureType.TimedQuest })
        {
            GameObject button = AddChild<UIButton>(campaign.gameObject).gameObject;
            button.name = type + "Button";
            button.AddComponent<FeatureButton>().m_FeatureType = type;
        }
        AddChild<CampaignFloorManager>(campaign.gameObject).m_floorPrefabs = new[] { "ImperialRuins", "FrozenWastes" };
        // The hub's buttons, and the map behind the floors, whose tap moves the focus onto it.
        Button(campaign.gameObject, "PvPButton", campaign.GoToPvp);
        Button(campaign.gameObject, "InventoryButton", campaign.InventoryButtonClicked);
        Button(campaign.gameObject, "CharacterButton", campaign.CharacterButtonClicked);
        Button(campaign.gameObject, "FriendsManagementButton", campaign.FriendsManagementButtonClicked);
        Button(campaign.gameObject, "SocialButton", campaign.SocialButtonClicked);
        Button(campaign.gameObject, "OptionsButton", campaign.OptionsButtonClicked);
        Button(campaign.gameObject, "Map", campaign.OnMapClicked);
        // The map's entry effect fades a panel.
        campaign.enterMapComponent.gameObject.AddComponent<UIPanel>();
        // The player bar: its currencies count up, its store button opens the store, and its
        // stamina bar is the button that offers a refill.
        PlayerBarModule playerBar = AddChild<PlayerBarModule>(campaign.gameObject);
        DressPlayerBar(playerBar, playerBar.BackButtonClicked);
        StaminaBarModule stamina = playerBar.transform.Find("staminaBar").GetComponent<StaminaBarModule>();
        UIEventListener.Get(stamina.gameObject).onClick = stamina.StaminaButtonClickedCallback;
        AddKeyNavigation(campaign);
    }

    /// <summary>
    /// The campaign screen's key navigation, which a pad's selection on the screen falls back on:
    /// the feature buttons side by side, the fireteam button selected when the screen is pushed.
    /// </summary>
    private static void AddKeyNavigation(CampaignScreenContext campaign)
    {
        UIKeyNavigation fireteam = KeyNavigation(campaign.transform.Find("FireteamButton").gameObject);
        UIKeyNavigation quests = KeyNavigation(campaign.transform.Find("TimedQuestButton").gameObject);
        fireteam.onRight = quests.gameObject;
        quests.onLeft = fireteam.gameObject;
        SetField(campaign.gameObject.AddComponent<UIScreenKeyNavigation>(), "selectOnPush", fireteam);
    }

    /// <summary>
    /// A button's key navigation with no neighbour set, which NGUI leaves empty.
    /// </summary>
    private static UIKeyNavigation KeyNavigation(GameObject button)
    {
        UIKeyNavigation navigation = button.AddComponent<UIKeyNavigation>();
        foreach (string neighbour in new[] { "onUp", "onDown", "onLeft", "onRight" })
        {
            SetField(navigation, neighbour, null);
        }
        return navigation;
    }

    /// <summary>
    /// The campaign screen's floors with their nodes, and the popups it pushes with their parts and
    /// buttons.
    /// </summary>
    private static void DressCampaignPrefabs(RarityFrameColors rarityColors)
    {
        DressFloor("ImperialRuins", "Node_Ruins_1", "Node_Ruins_Transfer");
        DressFloor("FrozenWastes", "Node_Wastes_1", "Node_Wastes_Transfer");

        Transform details = Asset<MissionDetailsPopup>("Prefabs/Screens/MissionDetailsPopup").transform;
        EventDelegate.Set(details.Find("m_startButton").GetComponent<UIButton>().onClick, details.GetComponent<MissionDetailsPopup>().StartButtonClicked);
        DressLeaderboard(details.Find("m_levelLeaderboard").GetComponent<LevelLeaderboard>());
        Transform select = details.Find("m_challengeDifficultySelect");
        select.Find("m_challengeDifficultiesGrid").gameObject.AddComponent<UICenterOnChild>();
        ChallengeDifficultyItem tier = select.Find("m_challengeItemPrefab").gameObject.AddComponent<ChallengeDifficultyItem>();
        SetField(tier, "m_backgroundColorSprites", AddParts<UISprite>(tier.transform, "Background", 3));
        tier.transform.Find("m_challengeRewards/m_rewardPrefab").gameObject.AddComponent<RewardInstanceGUI>();
        Transform stars = tier.transform.Find("m_starsContainer");
        SetField(stars.GetComponent<CampaignNodeStarsContainer>(), "m_starScores", AddParts<UILabel>(stars, "Score", 3));
        DressCompanionPanel(details);
        // The codex lists its entries in rows of their own; its close button closes it.
        CodexPopup codex = Asset<CodexPopup>("Prefabs/Screens/CodexPopup");
        SetField(codex, "m_EntryPrefab", Resources.Load<UILabel>("Prefabs/CodexEntry").gameObject);
        Close(codex);
        // The popups' buttons: a star reward's collect, the stamina refill's purchase (or close),
        // and the fireteam invite's launch.
        StarRewardPopup reward = Asset<StarRewardPopup>("Prefabs/Screens/StarRewardPopup");
        AddButton(reward.transform, "CollectButton", reward.CollectButtonClicked);
        PurchaseStaminaPopup refill = Asset<PurchaseStaminaPopup>("Prefabs/Screens/PurchaseStaminaPopup");
        AddButton(refill.transform, "PurchaseButton", refill.PurchaseButtonClicked);
        Close(refill);
        FireteamOrCampaignPopup fireteam = Asset<FireteamOrCampaignPopup>("Prefabs/Screens/FireteamOrCampaignPopup");
        AddButton(fireteam.transform, "LaunchFireteamButton", fireteam.LaunchFireteamButtonClicked);

        DailyRewardContainer days = Asset<DailyRewards_DaysPopup>("Prefabs/Screens/DailyRewards_DaysPopup").dailyRewardContainer;
        Object.DestroyImmediate(days.campaignScreenContext.gameObject);
        Object.DestroyImmediate(days.rarityColors.gameObject);
        days.rarityColors = rarityColors;
        // A slot for each day of the week's rewards, whose button (enabled on the day to claim)
        // claims it.
        days.dailyRewards = AddParts<DailyReward>(days.transform, "Day", 7);
        foreach (DailyReward day in days.dailyRewards)
        {
            EventDelegate.Set(day.button.onClick, days.ClaimReward);
        }
        EventDelegate.Set(days.rerollButton.onClick, days.ReRollRewards);

        // The quest screen's rows are prefabs of their own, not parts of the screen.
        QuestScreen quests = Asset<QuestScreen>("Prefabs/Screens/QuestScreen");
        Object.DestroyImmediate(quests.m_QuestContentPrefab);
        quests.m_QuestContentPrefab = Resources.Load<QuestContent>("Prefabs/QuestContent").gameObject;
        Object.DestroyImmediate(quests.m_RewardClaimExtraPrefab);
        quests.m_RewardClaimExtraPrefab = Resources.Load<RewardClaimExtra>("Prefabs/RewardClaimExtra").gameObject;
        AddPart<RewardInstanceGUI>(quests.m_RewardClaimExtraPrefab.transform, "Reward");
        AddButton(quests.transform, "BackButton", quests.BackButtonClicked);
    }

    /// <summary>
    /// The front end's main camera, with the bloom that the options' graphics entries switch, and
    /// the key light whose shadows they switch.
    /// </summary>
    internal static void CameraAndKeyLight()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<GARLETORMobileBloom>();
        new GameObject("Key").AddComponent<Light>();
    }

    /// <summary>
    /// The mission details popup's companion panel, which lists the friends who played the mission
    /// and the companions to pick; its rows are a prefab of their own, selected by a click.
    /// </summary>
    private static void DressCompanionPanel(Transform details)
    {
        CompanionSelectionLeaderboard panel = AddPart<CompanionSelectionLeaderboard>(details, "m_companionPanel");
        SetField(panel.m_CompanionLeaderboardGrid, "m_DisplayedEntryPrefab", null);
        CompanionLeaderboardEntry row = Asset<CompanionLeaderboardEntry>("Prefabs/CompanionLeaderboardEntry");
        EventDelegate.Set(row.gameObject.AddComponent<UIButton>().onClick, row.OnEntrySelected);
        SetField(panel, "m_CompanionLeaderboardEntryPrefab", row.gameObject);
    }

    /// <summary>
    /// A floor of the campaign map, named by its text's id, with a button for each of its nodes.
    /// </summary>
    private static void DressFloor(string floor, params string[] nodes)
    {
        CampaignMap map = Asset<CampaignMap>("Campaign/Maps/" + floor);
        map.m_mapNameLocId = floor;
        foreach (string node in nodes)
        {
            CampaignNodeButton nodeButton = AddPart<CampaignNodeButton>(AddPart<Transform>(map.transform, node), "NodeButton");
            nodeButton.gameObject.AddComponent<BoxCollider>();
            nodeButton.transform.Find("m_unlockedState").gameObject.AddComponent<ChapterColor>();
            nodeButton.transform.Find("m_unlockedState").gameObject.AddComponent<ChapterIcon>();
            DressStars(nodeButton.transform.Find("m_starsContainer").GetComponent<CampaignNodeStarsContainer>());
        }
    }

    /// <summary>
    /// The screens of the hub's social buttons: the fireteam screen with its slots, mission rows
    /// and mission description; the friends screen with its friends, invites and finder, its tabs
    /// and its Facebook invite; the social login screen, whose Facebook button hides its window
    /// for the success window when the login links the account, or the failure window when it
    /// fails; the account screen, whose edit-name button opens the profile screen, where a save
    /// button links the name typed; and the one that asks a guest to create an account. Rows and
    /// descriptions are prefabs of their own (the fireteam screen's bind their own buttons), and
    /// each screen has a close button.
    /// </summary>
    private static void DressSocialPrefabs()
    {
        FireteamInfoScreen fireteam = Asset<FireteamInfoScreen>("Prefabs/Screens/FireteamInfoScreen");
        Object.DestroyImmediate(fireteam.m_slotPrefab);
        fireteam.m_slotPrefab = Resources.Load<FireteamSlotButton>("Prefabs/FireteamSlot").gameObject;
        Object.DestroyImmediate(fireteam.m_missionPrefab);
        fireteam.m_missionPrefab = Resources.Load<UIButton>("Prefabs/FireteamMission").gameObject;
        fireteam.m_missionPrefab.AddComponent<FireteamMissionPrefab>();
        AddPart<ActiveFireteamInfo>(fireteam.m_missionPrefab.transform, "MissionInfo");
        Object.DestroyImmediate(fireteam.m_descriptionPrefab);
        FireteamDescription description = Resources.Load<FireteamDescription>("Prefabs/FireteamDescription");
        fireteam.m_descriptionPrefab = description.gameObject;
        AddPart<ActiveFireteamInfo>(description.transform, "MissionInfo");
        Object.DestroyImmediate(description.transform.Find("rewardPrefab").gameObject);
        SetField(description, "rewardPrefab", Resources.Load<RewardInstanceGUI>("Prefabs/RewardInstance").gameObject);
        Close(fireteam);

        Transform friends = ((GameObject)Resources.Load("Prefabs/Screens/FriendsListScreenStandalone")).AddComponent<FriendsListScreen>().transform;
        foreach (string grid in new[] { "m_friendsGrid", "m_invitesGrid", "m_finderTable" })
        {
            Object.DestroyImmediate(friends.Find(grid + "/m_DisplayedEntryPrefab").gameObject);
        }
        // A row is selected by its click (a friend's row is navigable by keys, as the tabs' helper
        // needs), and its buttons invite, remove, accept, decline or revoke.
        FriendListEntry friendEntry = Resources.Load<FriendListEntry>("Prefabs/FriendListEntry");
        AddPart<UITexture>(friendEntry.m_FriendAvatarModule.transform, "AVATAR");
        EventDelegate.Set(friendEntry.gameObject.AddComponent<UIButton>().onClick, friendEntry.OnEntrySelected);
        KeyNavigation(friendEntry.gameObject);
        EventDelegate.Set(friendEntry.m_AddFriendButton.onClick, friendEntry.OnAddFriendButtonClicked);
        EventDelegate.Set(friendEntry.m_RemoveFriendButton.onClick, friendEntry.OnRemoveFriendButtonClicked);
        InviteListEntry inviteEntry = Resources.Load<InviteListEntry>("Prefabs/InviteListEntry");
        AddPart<UITexture>(inviteEntry.m_FriendAvatarModule.transform, "AVATAR");
        EventDelegate.Set(inviteEntry.gameObject.AddComponent<UIButton>().onClick, inviteEntry.OnEntrySelected);
        EventDelegate.Set(inviteEntry.m_AcceptRequestButton.onClick, inviteEntry.OnAcceptInviteButtonClicked);
        EventDelegate.Set(inviteEntry.m_DeclineRequestButton.onClick, inviteEntry.OnDeclineInviteButtonClicked);
        EventDelegate.Set(inviteEntry.m_RevokeRequestButton.onClick, inviteEntry.OnRevokeInviteButtonClicked);
        friends.Find("m_friendsGrid").GetComponent<FriendListGrid>().m_DisplayedEntryPrefab = friendEntry.gameObject;
        friends.Find("m_finderTable").GetComponent<FriendSearchTable>().m_DisplayedEntryPrefab = friendEntry.gameObject;
        friends.Find("m_invitesGrid").GetComponent<InviteListGrid>().m_DisplayedEntryPrefab = inviteEntry.gameObject;
        // The finder's search box submits its text, as its search button does, and its clear
        // button empties it; the finder shows the search's progress (or its lack of results) and a
        // spacer after the rows, prefabs of their own.
        SearchInput search = AddPart<SearchInput>(friends, "SearchInput");
        EventDelegate.Set(search.m_InputTextField.onSubmit, search.OnSubmit);
        AddButton(search.transform, "SearchButton", search.OnSubmit);
        EventDelegate.Set(search.m_ClearInputButton.onClick, search.OnClearInputButtonClicked);
        FriendSearchTable finder = friends.Find("m_finderTable").GetComponent<FriendSearchTable>();
        SetField(finder, "m_SearchProgressPrefab", Asset<SearchProgressEntry>("Prefabs/SearchProgressEntry").gameObject);
        SetField(finder, "m_InertEntryPrefab", Resources.Load("Prefabs/FriendSearchSpacer"));
        // The Facebook invite, and the tabs, whose helper links the search box to the finder's
        // first row.
        InviteFriendsEntry facebookInvite = AddPart<InviteFriendsEntry>(friends, "InviteFriendsEntry");
        AddButton(facebookInvite.transform, "FacebookInviteButton", facebookInvite.OnInviteButtonClicked);
        FriendsListScreenSelectionHelper tabs = friends.gameObject.AddComponent<FriendsListScreenSelectionHelper>();
        SetField(tabs, "searchField", KeyNavigation(search.m_InputTextField.gameObject).gameObject);
        SetField(tabs, "grid", finder.gameObject);
        SetField(tabs, "friendsList", friends.Find("m_friendsGrid").gameObject);
        AddButton(friends, "MyFriendsButton", tabs.MyFriendsClicked);
        AddButton(friends, "InviteButton", tabs.InviteClicked);
        Close(friends.GetComponent<FriendsListScreen>());

        Transform login = Asset<SocialWrapperLoginScreen>("Prefabs/Screens/SocialWrapperLoginScreen").transform;
        ButtonFacebookLogin facebook = AddPart<ButtonFacebookLogin>(AddPart<Transform>(login, "LoginWindow"), "FacebookButton");
        facebook.OnLoginSuccessWindow = "LoginSuccessWindow";
        facebook.OnLoginFailedWindow = "LoginFailedWindow";
        AddPart<Transform>(login, "LoginSuccessWindow");
        AddPart<Transform>(login, "LoginFailedWindow");
        Close(login.GetComponent<SocialWrapperLoginScreen>());
        AccountScreen account = Asset<AccountScreen>("Prefabs/Screens/AccountScreen");
        EditNameButton editName = AddPart<EditNameButton>(account.transform, "EditNameButton");
        EventDelegate.Set(editName.gameObject.AddComponent<UIButton>().onClick, editName.EditName);
        Close(account);
        AddInfoAfterLoginScreen profile = Asset<AddInfoAfterLoginScreen>("Prefabs/Screens/AddInfoAfterLoginScreen");
        AddButton(profile.transform, "SaveButton", profile.SaveButtonClicked);
        Close(profile);
        Close(Asset<CreateAccountScreen>("Prefabs/Screens/CreateAccountScreen"));
    }

    /// <summary>
    /// A screen's close button, which pops it.
    /// </summary>
    internal static void Close(UIScreen screen)
    {
        AddButton(screen.transform, "CloseButton", screen.PopMe);
    }

    /// <summary>
    /// The PvP screens: the navigation screen's back button and battle types (each named after
    /// its battle type, selected by a click, with its battle button that lists the opponents),
    /// and the opponent list's close button and rows, a prefab of their own whose fight button
    /// starts the match.
    /// </summary>
    private static void DressPvPPrefabs()
    {
        PvPNavigationScreen navigation = Asset<PvPNavigationScreen>("Prefabs/Screens/PvPNavigationScreen");
        AddButton(navigation.transform, "BackButton", navigation.BackButton);
        Transform battles = AddPart<PvPBattleSelection>(navigation.transform, "BattleSelection").transform;
        foreach (string battleType in new[] { "battleFriend", "battleRandomByPower" })
        {
            PvPBattleSelectionItem battle = AddPart<PvPBattleSelectionItem>(battles, battleType);
            EventDelegate.Set(battle.gameObject.AddComponent<UIButton>().onClick, battle.BattleTypeSelected);
            AddButton(battle.transform, "BattleButton", battle.BattleButtonClicked);
        }
        PvPFindOpponentScreen opponents = Asset<PvPFindOpponentScreen>("Prefabs/Screens/PvPFindOpponentScreen");
        Close(opponents);
        Object.DestroyImmediate(opponents.pvpOpponentSelectionItemPrefab);
        PvPOpponentSelectionItem row = Resources.Load<PvPOpponentSelectionItem>("Prefabs/PvPOpponentSelectionItem");
        AddButton(row.transform, "FightButton", row.FightOpponentClicked);
        opponents.pvpOpponentSelectionItemPrefab = row.gameObject;
        // A friend's row shows their portrait.
        AddPart<UITexture>(row.avatar.transform, "AVATAR");
    }

    /// <summary>
    /// A stars panel's three stars, each with its sprite, its container (whose tween fades the
    /// star in), its effect and its score threshold.
    /// </summary>
    internal static void DressStars(CampaignNodeStarsContainer stars)
    {
        SetField(stars, "m_starSprites", AddParts<UISprite>(stars.transform, "Star", 3));
        GameObject[] containers = Objects(AddParts<Transform>(stars.transform, "StarContainer", 3));
        foreach (GameObject container in containers)
        {
            container.AddComponent<TweenAlpha>().from = 0f;
        }
        SetField(stars, "m_starContainers", containers);
        SetField(stars, "m_starVFXContainers", Objects(AddParts<Transform>(stars.transform, "StarVFX", 3)));
        SetField(stars, "m_starScores", AddParts<UILabel>(stars.transform, "Score", 3));
    }

    /// <summary>
    /// A mission leaderboard's rows, a prefab of their own: a row has an award for each of the
    /// top three ranks and a mark for each challenge.
    /// </summary>
    internal static void DressLeaderboard(LevelLeaderboard leaderboard)
    {
        ResultsLeaderboardEntry row = Resources.Load<ResultsLeaderboardEntry>("Prefabs/ResultsLeaderboardEntry");
        if (row.m_award_state.Length == 0)
        {
            row.m_award_state = Objects(AddParts<Transform>(row.transform, "Award", 3));
            row.m_gamemode = Objects(AddParts<Transform>(row.transform, "Challenge", 3));
        }
        Object.DestroyImmediate(leaderboard.transform.Find("m_leaderboardItemPrefab").gameObject);
        SetField(leaderboard, "m_leaderboardItemPrefab", row.gameObject);
    }

    internal static GameObject[] Objects(Transform[] parts)
    {
        GameObject[] objects = new GameObject[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            objects[i] = parts[i].gameObject;
        }
        return objects;
    }

    /// <summary>
    /// The inventory screen: the grid of the "Inventory" slot a page at a time, its three pages
    /// (the free one and two to buy, each locked page's buy button offering it), and a slot of one
    /// for each equipment slot, each slot holding an item that drags between them; the store
    /// list's grid and its categories; the prefabs of a store item, a supply cache (opened by its
    /// button) and an attribute row; the info panel with its augmentor slot button, and the popup
    /// listing the augmentors to attach; the labels that copy the first two attributes, and the
    /// button that shows the armour's description; and the equipment comparer, combat data with its
    /// wargear. And the lighting rig that the screens showing a character light it with, the popup
    /// of rewards claimed, whose close button closes it, and the popups the screen asks with, each
    /// with its buttons: buying a page, the inventory over its limit, a sale, an augmentor's upgrade.
    /// </summary>
    private static void DressInventoryPrefabs()
    {
        Asset<ShaderManager>("LightingRigs/wargear_LightingRig01");
        InventoryScreen inventory = Asset<InventoryScreen>("Prefabs/Screens/InventoryScreen");
        Transform screen = inventory.transform;
        SetField(inventory, "_storeItemPrefab", Asset<StoreRewardItemModule>("Prefabs/StoreRewardItem").gameObject);
        SupplyCacheModule cache = Asset<SupplyCacheModule>("Prefabs/SupplyCache");
        AddButton(cache.transform, "open_button", cache.OpenSupplyCache);
        SetField(inventory, "_supplyCachePrefab", cache.gameObject);
        SetField(inventory, "_attributePrefab", Asset<InventoryAttribute>("Prefabs/InventoryAttribute").gameObject);
        PopulateStorePopupList categories = Tagged<PopulateStorePopupList>(screen, "Populate Store Popup List");
        EventDelegate.Set(categories.categoryPopupList.onChange, categories.OnSelectionChange);
        Tagged<UIGrid>(screen, "Store Item List Parent");
        Tagged<UIKeyBinding>(screen, "BackButton");
        foreach (string copy in new[] { "Health Value", "Armour Value", "Armour Desc" })
        {
            Tagged<CopyLabel>(screen, copy);
        }
        CombatData comparer = Tagged<CombatData>(screen, "Equipment Comparer");
        comparer.gameObject.AddComponent<WargearManager>();
        comparer.gameObject.AddComponent<RulesHandle>();
        InfoPanel info = Tagged<InfoPanel>(screen, "Info Panel");
        Tagged<UIScrollView>(info.transform, "ClippedPanel_ItemAttributes");
        SetField(info, "_itemAttributePrefab", Resources.Load<ItemAttributeModule>("Prefabs/ItemAttribute").gameObject);
        InventoryAugmentorButton augmentorSlot = AddPart<InventoryAugmentorButton>(info.augmentorInfo.transform, "AugmentorSlot");
        EventDelegate.Set(augmentorSlot.gameObject.AddComponent<UIButton>().onClick, augmentorSlot.OnButtonClicked);
        InventoryItemIcon augmentor = Resources.Load<InventoryItemIcon>("Prefabs/AugmentorIcon");
        EventDelegate.Set(augmentor.gameObject.AddComponent<UIButton>().onClick, augmentor.OnClickAction);
        AttachAugmentorPopup attach = Asset<AttachAugmentorPopup>("Prefabs/Screens/AttachAugmentorPopup");
        SetField(attach, "m_augmentorPrefab", augmentor);

        InventorySlotModule slot = Asset<InventorySlotModule>("Prefabs/InventorySlot");
        slot.gameObject.AddComponent<UIDragDropContainer>();
        SetField(slot, "inventoryItemPrefab", Asset<InventoryItemModule>("Prefabs/InventoryItem").gameObject);
        InventoryComponentHandler grid = Slot(Tagged<UIGrid>(screen, "InventoryGrid"), InventoryScreen.InventorySlotName, slot, 20);
        foreach (string equipment in new[] { "weapon", "melee", "armour" })
        {
            Slot(AddPart<UIGrid>(screen, equipment), equipment, slot, 1);
        }
        foreach (InventoryPageActivator page in AddParts<InventoryPageActivator>(AddPart<Transform>(screen, "Pages"), "Page", 3))
        {
            SetField(page, "inventoryComponent", grid);
            EventDelegate buy = new EventDelegate(inventory, "OnBuyInventoryButtonClicked");
            buy.parameters[0].obj = page;
            page.PurchaseMeButton.AddComponent<UIButton>().onClick.Add(buy);
        }
        // The armour's description, hidden until its button shows it.
        inventory.armorDescriptionPopup.SetActive(false);
        UIButtonMessage armour = AddPart<UIButtonMessage>(screen, "OpenArmorDescription");
        SetField(armour, "target", inventory.gameObject);
        armour.functionName = "OpenArmorDescription";
        ClaimPopup claim = Asset<ClaimPopup>("Prefabs/Screens/ClaimPopup");
        EventDelegate.Set(claim.transform.Find("m_closeButton").gameObject.AddComponent<UIButton>().onClick, claim.PopMe);

        InventoryFullPopup full = Asset<InventoryFullPopup>("Prefabs/Screens/InventoryFullPopup");
        AddButton(full.transform, "PurchaseButton", full.PurchaseButtonClicked);
        InventoryOverLimitPopup overLimit = Asset<InventoryOverLimitPopup>("Prefabs/Screens/InventoryOverLimitPopup");
        EventDelegate.Set(overLimit.transform.Find("m_expandButton").GetComponent<UIButton>().onClick, overLimit.ExpandButtonClicked);
        AddButton(overLimit.transform, "ContinueButton", overLimit.ContinueButtonClicked);
        SellConfirmationPopup sell = Asset<SellConfirmationPopup>("Prefabs/Screens/SellConfirmationPopup");
        AddButton(sell.transform, "SellButton", sell.SellButtonClicked);
        UpgradeAugmentorPopup upgrade = Asset<UpgradeAugmentorPopup>("Prefabs/Screens/UpgradeAugmentorPopup");
        AddButton(upgrade.transform, "UpgradeButton", upgrade.UpgradeButtonClicked);
        // The popups that ask before a purchase, a sale or an upgrade, or offer augmentors, are
        // closed without one by their close button.
        foreach (UIScreen popup in new UIScreen[] { full, sell, upgrade, attach })
        {
            Close(popup);
        }
        DressStorePrefabs();
    }

    /// <summary>
    /// The premium store, which the player bar and the inventory open: its close button closes it,
    /// and an item's tile shows the item's name and price and plays a purchase's result sound.
    /// </summary>
    private static void DressStorePrefabs()
    {
        RealMoneyStoreScreen2 store = Asset<RealMoneyStoreScreen2>("Prefabs/Screens/RealMoneyStoreScreen2");
        Close(store);
        GameObject tile = store.transform.Find("m_itemPrefab").gameObject;
        tile.AddComponent<TalviNia.Store.PurchaseItemLabelDecorator>();
        tile.AddComponent<CarnagePurchaseResultSFXDecorator>();
    }

    /// <summary>
    /// The character screen: its grid of characters centres the one chosen in its panel; an
    /// entry (a character's model shown in its texture, its name and cost, and the unlock and
    /// locked panels) is chosen by a click, and bought by its unlock button.
    /// </summary>
    private static void DressCharacterPrefabs()
    {
        PurchaseCharacterScreenContext screen = Asset<PurchaseCharacterScreenContext>("Prefabs/Screens/PurchaseCharacterScreenContext");
        screen.m_StoreGrid.gameObject.AddComponent<UIPanel>();
        screen.m_StoreGrid.gameObject.AddComponent<UICenterOnChild>();
        SetField(screen, "itemAttributePrefab", Resources.Load<ItemAttributeModule>("Prefabs/ItemAttribute").gameObject);
        PurchaseCharacter entry = Asset<PurchaseCharacter>("Prefabs/StoreCharacter");
        entry.gameObject.AddComponent<ModuleContext>();
        EventDelegate.Set(entry.gameObject.AddComponent<UIButton>().onClick, entry.OnCharacterItemClicked);
        AddPart<UITexture>(entry.transform, "MARINE_TEXTURE");
        foreach (string label in new[] { "NAME", "COST", "LOCKED_LABEL" })
        {
            AddPart<UILabel>(entry.transform, label);
        }
        foreach (string part in new[] { "COST_ICON", "LOCKED_PANEL", "SALE" })
        {
            AddPart<Transform>(entry.transform, part);
        }
        AddButton(AddPart<Transform>(entry.transform, "UNLOCK_PANEL"), "UnlockButton", entry.OnUnlockButtonClicked);
        SetField(screen, "m_StoreCharacterPrefab", entry.gameObject);
        // Its player bar's back button leaves the screen.
        DressPlayerBar(screen.GetComponentInChildren<PlayerBarModule>(), screen.HandlePlayerBarBackButtonClicked);
    }

    /// <summary>
    /// A player bar as its prefab carries it: a counter on each currency label, the stamina bar's
    /// labels and fill, its store and settings buttons, and its back button, which calls the handler.
    /// </summary>
    private static void DressPlayerBar(PlayerBarModule bar, EventDelegate.Callback back)
    {
        EventDelegate.Set(bar.transform.Find("m_storeButton").GetComponent<UIButton>().onClick, bar.StoreButtonClicked);
        EventDelegate.Set(bar.transform.Find("m_backButton").GetComponent<UIButton>().onClick, back);
        EventDelegate.Set(bar.transform.Find("m_settingsButton").GetComponent<UIButton>().onClick, bar.OptionsButtonClicked);
        foreach (string currency in new[] { "m_softCurrencyValueLabel", "m_premiumCurrencyValueLabel", "m_pvpCurrencyValueLabel" })
        {
            UILabel label = bar.transform.Find(currency).GetComponent<UILabel>();
            SetField(label.gameObject.AddComponent<UICounterDisplay>(), "m_label", label);
        }
        // Below a screen's bar, deeper than the engine gives parts, the stamina bar has none yet.
        StaminaBarModule stamina = bar.GetComponentInChildren<StaminaBarModule>();
        if (stamina.StaminaValue == null)
        {
            stamina.StaminaTimerValue = AddPart<UILabel>(stamina.transform, "StaminaTimerValue");
            stamina.StaminaMaxValue = AddPart<UILabel>(stamina.transform, "StaminaMaxValue");
            stamina.StaminaValue = AddPart<UILabel>(stamina.transform, "StaminaValue");
            stamina.StaminaValueSprite = AddPart<UISprite>(stamina.transform, "StaminaValueSprite");
        }
    }

    private static InventoryComponentHandler Slot(UIGrid grid, string slotName, InventorySlotModule slot, int size)
    {
        InventoryComponentHandler handler = grid.gameObject.AddComponent<InventoryComponentHandler>();
        SetField(handler, "_slotName", slotName);
        SetField(handler, "_itemIconPrefab", slot.gameObject);
        SetField(handler, "_upperSequenceLimit", size - 1);
        SetField(handler, "_itemsCountLabel", null);
        return handler;
    }

    /// <summary>
    /// A part of an asset that its screen finds by its tag, with its component.
    /// </summary>
    private static T Tagged<T>(Transform parent, string tagID) where T : Component
    {
        T part = AddPart<T>(parent, tagID);
        part.gameObject.AddComponent<RagTag>().tagID = tagID;
        return part;
    }

    /// <summary>
    /// The prefab at the path, as the game loads it, given its component.
    /// </summary>
    internal static T Asset<T>(string path) where T : Component
    {
        return ((GameObject)Resources.Load(path)).AddComponent<T>();
    }

    /// <summary>
    /// A part added to an asset under one of its parts, with its component; out of the scene, as
    /// an asset's parts are.
    /// </summary>
    internal static T AddPart<T>(Transform parent, string name) where T : Component
    {
        string path = name;
        for (Transform t = parent; t != null; t = t.parent)
        {
            path = t.name + "/" + path;
        }
        T part = Resources.Load<T>(path);
        part.transform.parent = parent;
        return part;
    }

    /// <summary>
    /// A button part added to an asset under one of its parts, whose click calls the handler.
    /// </summary>
    internal static UIButton AddButton(Transform parent, string name, EventDelegate.Callback handler)
    {
        UIButton button = AddPart<UIButton>(parent, name);
        EventDelegate.Set(button.onClick, handler);
        return button;
    }

    internal static T[] AddParts<T>(Transform parent, string name, int count) where T : Component
    {
        T[] parts = new T[count];
        for (int i = 0; i < count; i++)
        {
            parts[i] = AddPart<T>(parent, name + i);
        }
        return parts;
    }

    /// <summary>
    /// Sets a serialized field as the asset does, in place of the blank part the engine gave it.
    /// </summary>
    internal static void SetField(object target, string field, object value)
    {
        FieldInfo info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        Object placeholder = info.GetValue(target) as Object;
        if (placeholder != null && placeholder != value)
        {
            Object.DestroyImmediate(placeholder is Component ? ((Component)placeholder).gameObject : placeholder);
        }
        info.SetValue(target, value);
    }

    /// <summary>
    /// A UI root with its screen manager; the manager's camera is the object the engine gave
    /// that field, and a pad drives it.
    /// </summary>
    internal static ScreenManager UIRoot()
    {
        GameObject root = new GameObject("UI Root");
        root.AddComponent<UIRoot>();
        ScreenManager screenManager = root.AddComponent<ScreenManager>();
        screenManager.MainUICamera.gameObject.AddComponent<Camera>();
        screenManager.MainUICamera.gameObject.AddComponent<UIGamepadNavigation>();
        return screenManager;
    }

    /// <summary>
    /// A button of the scene under the parent, whose click calls the handler.
    /// </summary>
    internal static UIButton Button(GameObject parent, string name, EventDelegate.Callback handler)
    {
        UIButton button = Child(parent, name).AddComponent<UIButton>();
        EventDelegate.Set(button.onClick, handler);
        return button;
    }

    internal static T AddChild<T>(GameObject parent) where T : Component
    {
        return Child(parent, typeof(T).Name).AddComponent<T>();
    }

    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }
}
