using UnityEngine;
using online.common.services;

/// <summary>
/// Leaderboard results grid; scrolling is restored only once four or more rows are present.
/// </summary>
public class ResultsLeaderboardGrid : SingleSelectionContainer<LeaderboardEntry,ResultsLeaderboardEntryState,UIGrid,LeaderboardEntryComparer>
{
    //Min number of items in grid
    public override int MinNumberOfItemsForScrolling { get { return 4; } }
}
