using online.common.services;

/// <summary>
/// The companion choices for a mission: leaderboard friends and suggested companions, one row
/// each; scrolling is restored once four or more rows are present.
/// </summary>
public class CompanionLeaderboardGrid : SingleSelectionContainer<LeaderboardEntry, CompanionLeaderboardEntryState, UIGrid, LeaderboardEntryComparer>
{
    public override int MinNumberOfItemsForScrolling { get { return 4; } }
}
