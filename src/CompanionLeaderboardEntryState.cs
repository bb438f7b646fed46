/*
 * Bit flags for a leaderboard entry that can be combined with bitwise OR; None is zero, so test
 * single flags with a mask, not with equality.
 */
using UnityEngine;
using System;

/// <summary>
/// With Flags, ToString names each set bit, so 9 prints as "TopNLeaderboardEntry, MeEntry".
/// </summary>
[Flags]
public enum CompanionLeaderboardEntryState 
{
	None = 0,
	TopNLeaderboardEntry	= (1 << 0),
	FriendCompanionEntry	= (1 << 1),
	CarnagePlayerCompanionEntry	= (1 << 2),
	MeEntry	= (1 << 3),
	MissionMode1Entry	= (1 << 4),
	MissionMode2Entry	= (1 << 5),
	MissionMode3Entry	= (1 << 6),
	CompanionCooldownEntry	= (1 << 7),

	GoldEntry			= (1 << 8),
	SilverEntry			= (1 << 9),
	BronzeEntry			= (1 << 10),
	PlaceholderEntry	= (1 << 11),
}
