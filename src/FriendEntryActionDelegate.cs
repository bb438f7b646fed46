/// <summary>
/// Callback signature for an action on a friend, identified by a long id.
/// </summary>
public delegate void FriendEntryActionDelegate(long friendID);
