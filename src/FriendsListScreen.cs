/*
 * Drives the friends screen from event-bus clicks and server replies. Initialize must run once
 * after the screen is pushed. It subscribes the row-button handlers and the FriendsList
 * dispatches, asks FriendsList for the friends, and fetches the invitations. The invitations reply
 * fills the invitations grid and then the finder, because finder rows read that grid. Each action
 * handler first switches its row to a busy display state, then sends the request, and updates the
 * grids only in its success handler. OnPop undoes every subscription Initialize made, so the two
 * lists must stay in step.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Util;
using online.common.services;
using online.common.services.invitation;
using online.common.services.relation;
using TalviNia.Patterns.Events;
using UnityEngine;

/// <summary>
/// The friends screen: the player's friends, the friend requests sent and received, and the friend
/// finder, which suggests the players the player knows from the social platforms and searches
/// them by name. It answers the rows' buttons: invite, remove, accept, decline, revoke; a platform
/// invite goes out through the social wrapper's Facebook login. Initialize fills it after the push,
/// with the friends and the invitations as the server has them.
/// </summary>
public class FriendsListScreen : UIScreen
{
    /// <summary>
    /// Grid of current friends, replaced whole each time FriendsList reports its friends.
    /// </summary>
    [SerializeField]
    FriendListGrid m_friendsGrid = null;
    /// <summary>
    /// Pending invitations, incoming and outgoing; ShowFinderResults reads it to mark players
    /// already invited.
    /// </summary>
    [SerializeField]
    InviteListGrid m_invitesGrid = null;
    /// <summary>
    /// Finder rows: the known players by default, or those matching the last search.
    /// </summary>
    [SerializeField]
    FriendSearchTable m_finderTable = null;

    /// <summary>
    /// Call once per push: the delegate subscriptions below use +=, so a second call would
    /// subscribe the FriendsList handlers twice.
    /// </summary>
    public void Initialize()
    {
        EventBus eventBus = Singleton<EventBus>.Instance;
        eventBus.SetListener<OnSendFriendInviteClick>(HandleSendFriendInvite);
        eventBus.SetListener<OnRemoveFriendClick>(HandleRemoveFriend);
        eventBus.SetListener<OnAcceptFriendInviteClick>(HandleAcceptInvite);
        eventBus.SetListener<OnDeclineFriendInviteClick>(HandleDeclineInvite);
        eventBus.SetListener<OnRevokeFriendInviteClick>(HandleRevokeInvite);
        eventBus.SetListener<OnSearchFriendsTextSubmit>(HandleSearch);
        eventBus.SetListener<OnInviteFriendsClick>(HandleInviteFriends);

        FriendsList.Instance.HandleFriendsGetSuccessDispatch += HandleFriendsReceived;
        FriendsList.Instance.HandleFriendRemoveSuccessDispatch += HandleFriendRemoved;
        // Subscribing before refreshing makes sure the reply reaches HandleFriendsReceived.
        FriendsList.Instance.RefreshFriends();

        // Runs alongside the friends refresh; its reply builds the invitation and finder lists.
        CarnageOnlineManager.Instance.Client.InvitationClient.Get()
            .WithSuccessHandler(HandleInvitationsReceived)
            .Execute();
    }

    /// <summary>
    /// Lists the pending invitations as the server has them now (the ones the invitations ticker
    /// told of included), keeps them in the InvitationManager, and suggests players.
    /// </summary>
    void HandleInvitationsReceived(InvitationGetResponse response)
    {
        // The manager gets the reply first; the loop below lists what the manager then holds.
        InvitationManager.Instance.StartManager(response);
        string me = CarnageOnlineManager.Instance.Client.UserId;
        // Only pending invitations get rows; accepted, rejected or cancelled ones are skipped.
        foreach (InvitationDTO invitation in InvitationManager.Instance.Invitations.Where(i => i.status == InvitationStatus.Pending))
        {
            // Direction comes from the destination: an invitation addressed to the signed-in user
            // id is incoming, and any other is one the user sent.
            m_invitesGrid.AddDataEntry(invitation, invitation.dest_user.id == me ? InviteEntryState.IncomingInviteEntry : InviteEntryState.OutgoingInviteEntry);
        }
        // Built only after the invites are listed, since ShowFinderResults marks players who
        // already have an invite in m_invitesGrid.
        ShowFinderResults(KnownPlayers());
        m_finderTable.FriendSearchTableState = SearchTableState.ShowingDefaultResults;
        // The static callback may be unset, so it is called only when present.
        if (FriendFinderPanel.onRecommendFriendsPopulated != null)
        {
            FriendFinderPanel.onRecommendFriendsPopulated();
        }
    }

    /// <summary>
    /// Removes exactly what Initialize added, after the base pop. The FriendsList singleton would
    /// otherwise keep calling into this screen after it leaves.
    /// </summary>
    public override void OnPop()
    {
        base.OnPop();
        EventBus eventBus = Singleton<EventBus>.Instance;
        eventBus.RemoveListener<OnSendFriendInviteClick>(HandleSendFriendInvite);
        eventBus.RemoveListener<OnRemoveFriendClick>(HandleRemoveFriend);
        eventBus.RemoveListener<OnAcceptFriendInviteClick>(HandleAcceptInvite);
        eventBus.RemoveListener<OnDeclineFriendInviteClick>(HandleDeclineInvite);
        eventBus.RemoveListener<OnRevokeFriendInviteClick>(HandleRevokeInvite);
        eventBus.RemoveListener<OnSearchFriendsTextSubmit>(HandleSearch);
        eventBus.RemoveListener<OnInviteFriendsClick>(HandleInviteFriends);
        FriendsList.Instance.HandleFriendsGetSuccessDispatch -= HandleFriendsReceived;
        FriendsList.Instance.HandleFriendRemoveSuccessDispatch -= HandleFriendRemoved;
    }

    /// <summary>
    /// Rebuilds from FriendsList's current Friends map rather than from the response. Every row is
    /// therefore replaced on each refresh, including the refresh after an invite is accepted.
    /// </summary>
    void HandleFriendsReceived(RelationGetAllTypeResponse response)
    {
        m_friendsGrid.SetDataSource(FriendsList.Instance.Friends.Values.ToList(), FriendEntryState.FriendEntry);
        if (FriendManagerPanel.onFriendsPopulated != null)
        {
            FriendManagerPanel.onFriendsPopulated();
        }
    }

    /// <summary>
    /// The row is found by the deleted relation's destination user, the friend on the far side of
    /// it.
    /// </summary>
    void HandleFriendRemoved(RelationRemoveResponse response)
    {
        m_friendsGrid.RemoveDataEntry(response.deletedRelation.dest_user);
    }

    /// <summary>
    /// The row leaves the grid only when HandleFriendRemoved sees the removal succeed.
    /// </summary>
    void HandleRemoveFriend(object sender, OnRemoveFriendClick args)
    {
        m_friendsGrid.SetDataEntryDisplayType(args.FriendUser, FriendEntryState.FriendEntryRemoving);
        FriendsList.Instance.RemoveFriend(args.Id);
    }

    void HandleSendFriendInvite(object sender, OnSendFriendInviteClick args)
    {
        m_finderTable.SetDataEntryDisplayType(args.DestUser, FriendEntryState.SearchResultEntrySendingInvite);
        // The id travels as a string on the event and is parsed to long here. The second argument
        // requests the built-in Friend relation type.
        CarnageOnlineManager.Instance.Client.InvitationClient.Send(long.Parse(args.Id), (long)RelationBuiltinTypes.Friend)
            .WithSuccessHandler(response =>
            {
                // The returned invitation joins the outgoing list, so later finder rebuilds also
                // show this player as invited.
                m_finderTable.SetDataEntryDisplayType(args.DestUser, FriendEntryState.SearchResultEntryInviteSent);
                m_invitesGrid.AddDataEntry(response.invitation, InviteEntryState.OutgoingInviteEntry);
            })
            .Execute();
    }

    /// <summary>
    /// Accepting drops the invite row and refreshes friends; the new friend appears through
    /// HandleFriendsReceived, not here.
    /// </summary>
    void HandleAcceptInvite(object sender, OnAcceptFriendInviteClick args)
    {
        m_invitesGrid.SetDataEntryDisplayType(args.Invitation, InviteEntryState.IncomingInviteAccepting);
        CarnageOnlineManager.Instance.Client.InvitationClient.SetStatus(args.Id, InvitationStatus.Accepted)
            .WithSuccessHandler(response =>
            {
                m_invitesGrid.RemoveDataEntry(args.Invitation);
                FriendsList.Instance.RefreshFriends();
            })
            .Execute();
    }

    void HandleDeclineInvite(object sender, OnDeclineFriendInviteClick args)
    {
        // Declining sets the invitation to Rejected; the row is removed only on success.
        m_invitesGrid.SetDataEntryDisplayType(args.Invitation, InviteEntryState.IncomingInviteDeclining);
        CarnageOnlineManager.Instance.Client.InvitationClient.SetStatus(args.Id, InvitationStatus.Rejected)
            .WithSuccessHandler(response => m_invitesGrid.RemoveDataEntry(args.Invitation))
            .Execute();
    }

    void HandleRevokeInvite(object sender, OnRevokeFriendInviteClick args)
    {
        // Cancel withdraws an invitation the user sent, with the same busy-then-remove flow as
        // declining.
        m_invitesGrid.SetDataEntryDisplayType(args.Invitation, InviteEntryState.OutgoingInviteCancelling);
        CarnageOnlineManager.Instance.Client.InvitationClient.Cancel(args.Id)
            .WithSuccessHandler(response => m_invitesGrid.RemoveDataEntry(args.Invitation))
            .Execute();
    }

    /// <summary>
    /// Searches the players the screen knows (those suggested from the social platforms) by name,
    /// and reports the search to analytics.
    /// </summary>
    void HandleSearch(object sender, OnSearchFriendsTextSubmit args)
    {
        CarnageLeanplum.FriendSearchClicked();
        // Both the text and the names are lower-cased, so matching is a case-insensitive substring
        // test. For example, " Ann " becomes "ann" and matches "Joanna". Empty text matches every
        // named player, and players with no display name never match.
        string text = args.Text.Trim().ToLowerInvariant();
        ShowFinderResults(KnownPlayers().Where(user => user.displayName != null && user.displayName.ToLowerInvariant().Contains(text)).ToList());
        // Marks the table as holding search results, as against the default suggestions set in
        // HandleInvitationsReceived.
        m_finderTable.FriendSearchTableState = SearchTableState.ShowingSearchResults;
        if (FriendFinderPanel.onSearchResultsPopulated != null)
        {
            FriendFinderPanel.onSearchResultsPopulated();
        }
    }

    /// <summary>
    /// Logs in with Facebook, through which the invites go, and asks again which of the player's
    /// platform friends play; the invite is reported to analytics.
    /// </summary>
    void HandleInviteFriends(object sender, OnInviteFriendsClick args)
    {
        CarnageLeanplum.FriendFacebookInviteClicked();
        BentoSocial.Login(BentoSocial.WrapperType.Facebook);
        SocialFriendsManager.Instance.Initialize();
    }

    /// <summary>
    /// Players from the platform identities in GameAccountManager; identities without user info are
    /// dropped. Each call builds a fresh list.
    /// </summary>
    List<UserInfo> KnownPlayers()
    {
        return GameAccountManager.Instance.FriendsList.Select(identity => identity.userInfo).Where(user => user != null).ToList();
    }

    /// <summary>
    /// Clears the table and adds each user with one state. Already a friend takes precedence over
    /// invite sent, and anyone else is a plain result that can be invited.
    /// </summary>
    void ShowFinderResults(List<UserInfo> users)
    {
        m_finderTable.RemoveAllDataEntries();
        foreach (UserInfo user in users)
        {
            FriendEntryState state = FriendEntryState.SearchResultEntry;
            if (FriendsList.Instance.Friends.ContainsKey(user.id))
            {
                state = FriendEntryState.SearchResultEntryAlreadyFriend;
            }
            else if (m_invitesGrid.ContainsInviteToUser(user))
            {
                state = FriendEntryState.SearchResultEntryInviteSent;
            }
            m_finderTable.AddDataEntry(user, state);
        }
    }
}
