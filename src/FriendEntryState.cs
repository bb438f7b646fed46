/// <summary>
/// Friend list row states covering friends, search results, invite and removal steps, and None.
/// </summary>
public enum FriendEntryState
{
	FriendEntry,
	FriendEntryRemoving,
	SearchResultEntry,
	SearchResultEntrySendingInvite,
	SearchResultEntryInviteSent,
	SearchResultEntryAlreadyFriend,

	None,
};
