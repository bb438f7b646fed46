using System.Collections.Generic;
using online.common.services;

/// <summary>
/// Leaderboard entries compare equal when they are of the same user.
/// </summary>
public class LeaderboardEntryComparer : IEqualityComparer<LeaderboardEntry>
{
    public bool Equals(LeaderboardEntry first, LeaderboardEntry second)
    {
        return first != null && second != null && first.userInfo.id == second.userInfo.id;
    }

    public int GetHashCode(LeaderboardEntry entry)
    {
        return entry.userInfo.id.GetHashCode();
    }
}
