/*
 * Rebuilds companion-pick bookkeeping from a stored tree of string-keyed dictionaries.
 * CompanionFriendsSelections holds three maps keyed by numeric id: two map to a
 * CompanionFriendUsageTimes pair of timestamps and one maps to a single time. Each stored id is a
 * string parsed to long, and each stored time is a string parsed with DateTime.Parse.
 */
using System;
using System.Collections.Generic;

public class CompanionFriendUsageTimes
{
    public DateTime LastCompanionUseTime;
    public DateTime AddedToSelectionListTime;

    public CompanionFriendUsageTimes()
    {
        // Both times start at DateTime.MinValue until they are assigned.
        LastCompanionUseTime = DateTime.MinValue;
        AddedToSelectionListTime = DateTime.MinValue;
    }
    /// <summary>
    /// Both keys must be present and hold parseable strings. A missing key throws
    /// KeyNotFoundException, and a non-string value becomes null through as, which makes
    /// DateTime.Parse throw.
    /// </summary>
    public CompanionFriendUsageTimes(Dictionary<string, object> storedMembers)
    {
        LastCompanionUseTime = DateTime.Parse(storedMembers["LastCompanionUseTime"] as string);
        AddedToSelectionListTime =  DateTime.Parse(storedMembers["AddedToSelectionListTime"] as string);
    }
}


public class CompanionFriendsSelections
{
    public Dictionary<long, CompanionFriendUsageTimes> CompanionFriends;
    public Dictionary<long, CompanionFriendUsageTimes> CompanionGARLETORPlayers;
    public Dictionary<long, DateTime> CompanionsRecentlyUsed;

    public CompanionFriendsSelections()
    {
        CompanionFriends = new Dictionary<long, CompanionFriendUsageTimes>();
        CompanionGARLETORPlayers = new Dictionary<long, CompanionFriendUsageTimes>();
        CompanionsRecentlyUsed = new Dictionary<long, DateTime>();
    }

    public CompanionFriendsSelections(Dictionary<string, object> storedMembers)
    {
        CompanionFriends = new Dictionary<long, CompanionFriendUsageTimes>();
        CompanionGARLETORPlayers = new Dictionary<long, CompanionFriendUsageTimes>();
        CompanionsRecentlyUsed = new Dictionary<long, DateTime>();

        Dictionary<string, object> companionFriends = storedMembers["CompanionFriends"] as Dictionary<string, object>;
        foreach (string key in companionFriends.Keys)
        {
            // long.Parse throws on a non-numeric key, and Add throws if two stored keys parse to
            // the same id, such as "7" and "07".
            CompanionFriends.Add(long.Parse(key), new CompanionFriendUsageTimes(companionFriends[key] as Dictionary<string, object>));
        }

        Dictionary<string, object> companionGARLETORPlayers = storedMembers["CompanionGARLETORPlayers"] as Dictionary<string, object>;
        foreach (string key in companionGARLETORPlayers.Keys)
        {
            CompanionGARLETORPlayers.Add(long.Parse(key), new CompanionFriendUsageTimes(companionGARLETORPlayers[key] as Dictionary<string, object>));
        }

        Dictionary<string, object> companionsRecentlyUsed = storedMembers["CompanionsRecentlyUsed"] as Dictionary<string, object>;
        foreach (string key in companionsRecentlyUsed.Keys)
        {
            CompanionsRecentlyUsed.Add(long.Parse(key), DateTime.Parse(companionsRecentlyUsed[key] as string));
        }
    }
}
