/*
 * Exercises finding friends, invitations, account linking, logout and marketing-code redemption
 * through the UI against a local GameServer. The main players come from
 * CampaignTests.ReturningPlayerAtCampaign, which leaves GAME_DATA_DIR pointing at that player's
 * folder. Reading the variable right away is how a test later restarts the same player. Extra
 * players come from StoreTests.OtherPlayer and act only through client requests that
 * ServerTests.Answer waits on. The helpers Friend, Search, LinkWithFacebook and Press each act
 * through the client or the UI, and the tests wait with StartupScenes.RunUntil before checking.
 */
using System;
using System.IO;
using System.Linq;
using carnage.client;
using online.client.bootstrap;
using online.common.services;
using online.common.services.accounts;
using online.common.services.invitation;
using online.common.services.relation;
using online.common.services.social;
using Server;
using TalviNia;
using UnityEngine;
using Xunit;

/// <summary>
/// Friends, the account and marketing codes as the program runs them against the backend
/// stand-in. Other players are made with clients of their own, or started as the player is, each
/// with a data folder of its own; a player is the device's guest account until a social login
/// links it with a platform identity.
/// </summary>
public class SocialTests
{
    [Fact]
    public void TwoPlayersSignedInOnThisMachineFindEachOtherByNameInTheFinderAndAnInvitationAcceptedThereMakesThemFriends()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            // Ben signs in with Facebook from the hub's social button and closes the login screen;
            // the button then opens his account screen, whose edit-name button opens the screen
            // where he saves the name others see, Benedict, and closes it.
            CampaignScreenContext campaign = CampaignTests.ReturningPlayerAtCampaign(server, 3);
            // Read at once, since the next ReturningPlayerAtCampaign call changes the variable to
            // Ann's folder.
            string benDataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            string benId = CarnageOnlineManager.Instance.Client.UserId;
            StartupScenes.Click(campaign, "SocialButton");
            SocialWrapperLoginScreen login = (SocialWrapperLoginScreen)ScreenManager.Instance.GetTopScreen();
            // On a guest, the social button opens the login screen; once linked, the same button
            // opens the account screen instead.
            LinkWithFacebook(login);
            StartupScenes.Click(login, "CloseButton");
            StartupScenes.Click(campaign, "SocialButton");
            StartupScenes.Click(Assert.IsType<AccountScreen>(ScreenManager.Instance.GetTopScreen()), "EditNameButton");
            AddInfoAfterLoginScreen profile = Assert.IsType<AddInfoAfterLoginScreen>(ScreenManager.Instance.GetTopScreen());
            // The new name goes into the first UIInput under the profile screen. The wait after
            // saving lets the update request finish before the screen is closed.
            profile.GetComponentInChildren<UIInput>().value = "Benedict";
            StartupScenes.Click(profile, "SaveButton");
            Assert.True(StartupScenes.RunUntil(() => LucyRequestDispatcher.Instance.ClearOfAllRequests));
            StartupScenes.Click(profile, "CloseButton");
            // Closing the profile screen must also take the account and login screens under it off
            // the stack.
            Assert.DoesNotContain(ScreenManager.Instance.GetScreenStack(), x => x is SocialWrapperLoginScreen || x is AccountScreen || x is AddInfoAfterLoginScreen);

            // Ann, a guest on the same machine, knows no players from the social platforms: her
            // search for Benedict finds none, and says so. The finder's Facebook invite signs her
            // in, and then her search finds him by the name he saved, and she invites him.
            campaign = CampaignTests.ReturningPlayerAtCampaign(server, 3);
            string annDataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            string annId = CarnageOnlineManager.Instance.Client.UserId;
            StartupScenes.Click(campaign, "FriendsManagementButton");
            FriendsListScreen screen = (FriendsListScreen)ScreenManager.Instance.GetTopScreen();
            StartupScenes.Click(screen, "InviteButton");
            // Before she links, the search gives no row and the progress entry shows its
            // no-results object.
            FriendListEntry found = Search(screen, "Benedict");
            Assert.Null(found);
            Assert.True(screen.GetComponentInChildren<SearchProgressEntry>().m_SearchNoResults.activeSelf);
            StartupScenes.Click(screen, "FacebookInviteButton");
            // Waits until the link is made and the friends list has entries before searching
            // again.
            Assert.True(StartupScenes.RunUntil(() => CarnageOnlineManager.Instance.IsLinkedWithWrapper() && GameAccountManager.Instance.FriendsList.Count > 0));
            found = Search(screen, "Benedict");
            Assert.Equal(benId, found.GetData().id);
            Assert.Equal("Benedict", found.m_FriendNameLabel.text);
            // The add button sends the invitation, which then shows as the screen's one
            // InviteListEntry, addressed to Ben.
            StartupScenes.Click(found.m_AddFriendButton.gameObject);
            Assert.True(StartupScenes.RunUntil(() => screen.GetComponentsInChildren<InviteListEntry>().Length == 1));
            Assert.Equal(benId, screen.GetComponentInChildren<InviteListEntry>().GetData().dest_user.id);
            Assert.Contains(LeanplumSDK.LeanplumFactory.SDK.events, e => e.name == "Friend Search Clicked");
            Assert.Contains(LeanplumSDK.LeanplumFactory.SDK.events, e => e.name == "Friend Facebook Invite Clicked");
            StartupScenes.Click(screen, "CloseButton");
            Assert.DoesNotContain(ScreenManager.Instance.GetScreenStack(), x => x is FriendsListScreen);
            // The collected errors are joined into the failure message, so a failed run shows
            // them.
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));

            // Ben comes back, still signed in: the hub's invitations ticker shows that an
            // invitation is new, his finder finds Ann by her name, and he accepts hers.
            Assert.True(StartupScenes.StartToLanding(server, benDataDir));
            campaign = CampaignTests.LandingToCampaign();
            // The ticker's new-invitations object turns on once the pending invitation from Ann
            // has been fetched.
            Assert.True(StartupScenes.RunUntil(() => campaign.m_InvitationsTicker.m_NewInvitationsNotificationObject.activeSelf));
            StartupScenes.Click(campaign, "FriendsManagementButton");
            screen = (FriendsListScreen)ScreenManager.Instance.GetTopScreen();
            Assert.True(StartupScenes.RunUntil(() => screen.GetComponentsInChildren<InviteListEntry>().Length == 1));
            // Ann saved no name, yet a search for her data folder's name finds her id.
            Assert.Equal(annId, Search(screen, Path.GetFileName(annDataDir)).GetData().id);
            InviteListEntry invite = screen.GetComponentInChildren<InviteListEntry>();
            Assert.Equal(annId, invite.GetData().src_user.id);

            StartupScenes.Click(invite.m_AcceptRequestButton.gameObject);

            // Accepting removes the invitation row, and Ben's friend relations on the server then
            // include Ann.
            Assert.True(StartupScenes.RunUntil(() => screen.GetComponentsInChildren<InviteListEntry>().Length == 0));
            Assert.Contains(ServerTests.Answer(CarnageOnlineManager.Instance.Client.RelationClient.GetAllType((long)RelationBuiltinTypes.Friend)).relations, x => x.dest_user.id == annId);
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));
        }
    }

    [Fact]
    public void ARemovedFriendLeavesTheListAndADeclinedInvitationMakesNoFriend()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CarnageClient stranger = null;
            // The callback given to ReturningPlayerAtCampaign makes one friend and has a stranger
            // send an invitation, so the friends screen should show one row of each.
            CampaignScreenContext campaign = CampaignTests.ReturningPlayerAtCampaign(server, 3, () =>
            {
                Friend();
                RequestFactory factory;
                stranger = StoreTests.OtherPlayer(out factory);
                // UserId is a string, while Send takes the recipient's numeric id, hence the
                // parse.
                ServerTests.Answer(stranger.InvitationClient.Send(long.Parse(CarnageOnlineManager.Instance.Client.UserId), (long)RelationBuiltinTypes.Friend));
            });
            StartupScenes.Click(campaign, "FriendsManagementButton");
            FriendsListScreen screen = (FriendsListScreen)ScreenManager.Instance.GetTopScreen();
            Assert.True(StartupScenes.RunUntil(() => screen.GetComponentsInChildren<InviteListEntry>().Length == 1 && screen.GetComponentsInChildren<FriendListEntry>().Length == 1));

            // Remove and decline are clicked one after the other; the single wait below covers
            // both requests.
            StartupScenes.Click(screen.GetComponentInChildren<FriendListEntry>().m_RemoveFriendButton.gameObject);
            StartupScenes.Click(screen.GetComponentInChildren<InviteListEntry>().m_DeclineRequestButton.gameObject);

            Assert.True(StartupScenes.RunUntil(() => screen.GetComponentsInChildren<InviteListEntry>().Length == 0 && screen.GetComponentsInChildren<FriendListEntry>().Length == 0));
            Assert.Empty(FriendsList.Instance.Friends);
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            Assert.Empty(ServerTests.Answer(client.RelationClient.GetAllType((long)RelationBuiltinTypes.Friend)).relations);
            // The declined invitation is still returned by the server, with Rejected status and
            // the stranger as sender.
            Assert.Equal(InvitationStatus.Rejected, ServerTests.Answer(client.InvitationClient.Get()).invites.Single(x => x.src_user.id == stranger.UserId).status);
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));
        }
    }

    [Fact]
    public void AGuestsFacebookLoginLinksTheAccountShowingTheSuccessWindow()
    {
        using (StoreTests.StartUp())
        {
            LandingScreenContext landing = UnityEngine.Object.FindObjectOfType<LandingScreenContext>();
            // The social panel may not be active straight away, so the click waits for it.
            Assert.True(StartupScenes.RunUntil(() => landing.SocialPanel.activeInHierarchy));
            StartupScenes.Click(landing.SocialPanel.transform, "SocialButton");
            SocialWrapperLoginScreen login = ScreenManager.Instance.GetTopScreen() as SocialWrapperLoginScreen;
            Assert.NotNull(login);

            LinkWithFacebook(login);

            // A successful link swaps the login window for the success window within the same
            // screen.
            Assert.False(login.transform.Find("LoginWindow").gameObject.activeSelf);
            Assert.True(login.transform.Find("LoginSuccessWindow").gameObject.activeSelf);
            // Single requires exactly one linked identity, and its user id must be the player's
            // own.
            ExternalIdentityDTO identity = GameAccountManager.Instance.AccountsClient.externalIdentities.Single();
            Assert.Equal(ExternalIdentityProvider.Facebook, identity.provider);
            Assert.Equal(CarnageOnlineManager.Instance.Client.UserId, identity.userInfo.id);
        }
    }

    [Fact]
    public void TheHubsFireteamButtonAsksAGuestToCreateAnAccountAndOpensTheFireteamsOnceLinked()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignScreenContext campaign = CampaignTests.ReturningPlayerAtCampaign(server, 5);

            // As a guest, the fireteam button opens CreateAccountScreen, with no fireteam screen
            // on the stack at all.
            UICamera.Notify(GameObject.Find("FireteamButton"), "OnClick", null);

            Assert.IsType<CreateAccountScreen>(ScreenManager.Instance.GetTopScreen());
            Assert.Empty(ScreenManager.Instance.GetScreenStack().OfType<FireteamInfoScreen>());
            StartupScenes.Click(ScreenManager.Instance.GetTopScreen(), "CloseButton");

            StartupScenes.Click(campaign, "SocialButton");
            LinkWithFacebook((SocialWrapperLoginScreen)ScreenManager.Instance.GetTopScreen());
            StartupScenes.Click(ScreenManager.Instance.GetTopScreen(), "CloseButton");
            // After linking and closing the login screen, the same button opens the fireteam info.
            UICamera.Notify(GameObject.Find("FireteamButton"), "OnClick", null);

            FireteamInfoScreen fireteams = Assert.IsType<FireteamInfoScreen>(ScreenManager.Instance.GetTopScreen());
            // Lets the fireteam screen's requests finish before it is closed.
            Assert.True(StartupScenes.RunUntil(() => LucyRequestDispatcher.Instance.ClearOfAllRequests));
            StartupScenes.Click(fireteams, "CloseButton");
            Assert.DoesNotContain(ScreenManager.Instance.GetScreenStack(), x => x is CreateAccountScreen || x is SocialWrapperLoginScreen || x is FireteamInfoScreen);
            Assert.True(StartupScenes.Errors.Count == 0, string.Join("\n", StartupScenes.Errors));

            // Started again, the player is still linked: the hub's social button opens the account.
            Assert.True(StartupScenes.StartToLanding(server, Environment.GetEnvironmentVariable("GAME_DATA_DIR")));
            StartupScenes.Click(CampaignTests.LandingToCampaign(), "SocialButton");
            Assert.IsType<AccountScreen>(ScreenManager.Instance.GetTopScreen());
        }
    }

    [Fact]
    public void ThePlayersUserDataReachesTheServerAtTheHubForFriendsToSee()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignTests.ReturningPlayerAtCampaign(server, 3);
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            CarnageClient friend = Friend();

            // The friend reads the player through its own relations; Single requires exactly the
            // one friendship Friend made.
            UserInfo me = ServerTests.Answer(friend.RelationClient.GetAllType((long)RelationBuiltinTypes.Friend)).relations.Single().dest_user;

            Assert.Equal(client.UserId, me.id);
            // The Level entry holds the active character's level as a string; the other keys only
            // have to be present.
            Assert.Equal(client.ActiveCharacterLevel.ToString(), me.meta["Level"]);
            Assert.All(new[] { "CampaignLevel", "HighestCharacterLevel", "CompanionName", "LastActive" }, key => Assert.Contains(key, me.meta.Keys));
        }
    }

    [Fact]
    public void LoggingOutMakesANewGuestWhosePlayerReplacesTheLastOnes()
    {
        using (StoreTests.StartUp())
        {
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            string guest = client.UserId;
            // Winning first gives the guest some silver, so the zero checked later shows that the
            // new guest is a new player.
            ServerTests.WinMatch(client, 1000, 1);
            bool reloaded = false;
            // With |=, the flag stays set once any GenericLoadingPopup has been popped, whatever
            // is popped after it.
            ScreenManager.Instance.ScreenPopped += screen => reloaded |= screen is GenericLoadingPopup;
            DebugOptionsPopup debug = ScreenManager.Instance.PushScreen<DebugOptionsPopup>();
            // methodName selects the debug action the click runs; the frame lets the pushed popup
            // start first.
            debug.methodName = "Logout";
            EngineLoop.Frame();

            UICamera.Notify(debug.gameObject, "OnClick", null);

            // Logout ends with a reload and a quit request. The same client object then holds a
            // new guest id, which is the stored user id, with no silver.
            Assert.True(StartupScenes.RunUntil(() => reloaded && EngineLoop.QuitRequested));
            Assert.NotEqual(guest, client.UserId);
            Assert.Equal(client.UserId, GameAccountManager.Instance.StoredUserId);
            Assert.Equal(0, client.GetCurrencyCount(GameConst.Currency.Soft));
        }
    }

    [Fact]
    public void ACodeTypedInTheInventoryIsRefusedWithItsReasonAndGrantsNothing()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            StartupScenes.Click(InventoryTests.AtCampaign(server, 1, 0), "InventoryButton");
            CarnageClient client = CarnageOnlineManager.Instance.Client;
            int silver = client.GetCurrencyCount(GameConst.Currency.Soft);
            Press(ScreenManager.Instance.GetTopScreen(), "RedeemButton");
            RedeemInputPopup input = Assert.IsType<RedeemInputPopup>(ScreenManager.Instance.GetTopScreen());
            // This code is refused with the checksum message. Neither the input popup nor a
            // waiting screen stays on the stack, and neither silver nor star rewards change.
            input.GetComponentInChildren<UIInput>().value = "abcde fghij klmno";
            Press(input, "SubmitButton");

            MarketingProblemPopup problem = Assert.IsType<MarketingProblemPopup>(ScreenManager.Instance.GetTopScreen());
            Assert.Equal(LocManager.Instance.GetLocString("invalidCodeChecksum"), problem.m_errorDescription.text);
            Assert.DoesNotContain(ScreenManager.Instance.GetScreenStack(), x => x is RedeemInputPopup || x is WaitingScreen);
            Assert.Equal(silver, client.GetCurrencyCount(GameConst.Currency.Soft));
            Assert.Empty(StarRewards.rewardResults);

            // The problem and the input (opened again) are left by their close buttons.
            StartupScenes.Click(problem, "CloseButton");
            // The input is opened again only to check that its close button returns to the
            // inventory.
            Press(ScreenManager.Instance.GetTopScreen(), "RedeemButton");
            StartupScenes.Click(Assert.IsType<RedeemInputPopup>(ScreenManager.Instance.GetTopScreen()), "CloseButton");
            Assert.IsType<InventoryScreen>(ScreenManager.Instance.GetTopScreen());
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void ASavedCodeComesUpInTheDropDownAsTheInventoryOpensAndACodeOfTheWrongFormatIsRefusedAsSuch()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            CampaignScreenContext campaign = InventoryTests.AtCampaign(server, 1, 0);
            // A saved code added before the inventory opens makes the dropdown popup appear on its
            // own, filled with that code.
            GameManager.Instance.SavedData.PersistentPlayerData.marketingRedemptionCodes.Add("ABCDE-12345");

            StartupScenes.Click(campaign, "InventoryButton");
            EngineLoop.Frame();
            StartupScenes.Click(Assert.IsType<RedeemInputDropdownPopup>(ScreenManager.Instance.GetTopScreen()), "CloseButton");
            Press(Assert.IsType<InventoryScreen>(ScreenManager.Instance.GetTopScreen()), "RedeemButton");
            RedeemInputDropdownPopup input = Assert.IsType<RedeemInputDropdownPopup>(ScreenManager.Instance.GetTopScreen());
            Assert.Equal("ABCDE-12345", input.GetComponentInChildren<UIInput>().value);
            // ABCDE-12345 is refused for its format, a different message from the checksum case
            // above.
            Press(input, "SubmitButton");

            MarketingProblemPopup problem = Assert.IsType<MarketingProblemPopup>(ScreenManager.Instance.GetTopScreen());
            Assert.Equal(LocManager.Instance.GetLocString("invalidCodeFormat"), problem.m_errorDescription.text);
            Assert.DoesNotContain(ScreenManager.Instance.GetScreenStack(), x => x is RedeemInputPopup);
            StartupScenes.Click(problem, "CloseButton");
            Assert.IsType<InventoryScreen>(ScreenManager.Instance.GetTopScreen());
            Assert.Empty(StartupScenes.Errors);
        }
    }

    /// <summary>
    /// Another player, with a character and the user data a player of the game has (as the
    /// player's own), who is the player's friend.
    /// </summary>
    internal static CarnageClient Friend()
    {
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        RequestFactory factory;
        CarnageClient friend = StoreTests.OtherPlayer(out factory);
        // Started with no request data, then given the player's own login meta, so its user data
        // has the same keys a real player's has.
        ServerTests.Answer(friend.PlayerClient.Start(null));
        ServerTests.Answer(friend.AccountsClient.UpdateMe(new UpdateMeRequest { meta = GameAccountManager.Instance.AccountsClient.loginResponse.user.meta }));
        InvitationDTO invitation = ServerTests.Answer(friend.InvitationClient.Send(long.Parse(client.UserId), (long)RelationBuiltinTypes.Friend)).invitation;
        // The player accepts through the client directly, so the friendship exists without any
        // screen.
        ServerTests.Answer(client.InvitationClient.SetStatus(invitation.id, InvitationStatus.Accepted));
        return friend;
    }

    /// <summary>
    /// Types the name in the finder's search box and presses its search button: the row the finder
    /// then shows, if any.
    /// </summary>
    static FriendListEntry Search(FriendsListScreen screen, string name)
    {
        FriendSearchTable finder = screen.GetComponentInChildren<FriendSearchTable>();
        screen.GetComponentInChildren<SearchInput>().m_InputTextField.value = name;
        StartupScenes.Click(screen, "SearchButton");
        // Stops on either a result row or the progress entry; a null result means the finder
        // showed no row.
        Assert.True(StartupScenes.RunUntil(() => finder.GetComponentInChildren<FriendListEntry>() != null || finder.GetComponentInChildren<SearchProgressEntry>() != null));
        return finder.GetComponentInChildren<FriendListEntry>();
    }

    /// <summary>
    /// Presses the social login screen's Facebook button (once the screen has started): the
    /// account is linked once the server has answered.
    /// </summary>
    static void LinkWithFacebook(SocialWrapperLoginScreen login)
    {
        // One frame lets the login screen start before its Facebook button is pressed.
        EngineLoop.Frame();
        UICamera.Notify(login.GetComponentInChildren<ButtonFacebookLogin>().gameObject, "OnClick", null);
        Assert.True(StartupScenes.RunUntil(() => CarnageOnlineManager.Instance.IsLinkedWithWrapper()));
    }

    static void Press(Component screen, string button)
    {
        // Finds the button by its path under the screen's transform; a wrong name makes Find
        // return null and .gameObject throw.
        UICamera.Notify(screen.transform.Find(button).gameObject, "OnClick", null);
    }
}
