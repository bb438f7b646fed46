using System;

/// <summary>
/// The friend finder part of the friends screen: suggested people and search results. Whoever
/// fills it raises these notices once its rows are in place.
/// </summary>
public static class FriendFinderPanel
{
    public static Action onRecommendFriendsPopulated;
    public static Action onSearchResultsPopulated;
}
