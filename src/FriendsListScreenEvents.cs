/*
 * Event-bus payloads raised by the friends screen's rows and search box, each carrying only what
 * its handler reads.
 */
using System;
using online.common.services;

public class OnFriendSelect : EventArgs
{
    public string Id;
}

public class OnSendFriendInviteClick : EventArgs
{
    public string Id;
    public UserInfo DestUser;
}

public class OnRemoveFriendClick : EventArgs
{
    public string Id;
    public UserInfo FriendUser;
}

public class OnSearchFriendsTextSubmit : EventArgs
{
    public string Text;
}
