using System;

/// <summary>
/// The friend manager part of the friends screen: the player's friends and friend requests.
/// Whoever fills it raises onFriendsPopulated once its rows are in place.
/// </summary>
public static class FriendManagerPanel
{
    public static Action onFriendsPopulated;
}
