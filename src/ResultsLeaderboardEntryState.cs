/// <summary>
/// Each value is a single bit, so entry kinds can be combined; for example, FriendEntry | MeEntry
/// is 0x2 | 0x8 = 0xA.
/// </summary>
public enum ResultsLeaderboardEntryState
{
	TopNLeaderboardEntry = 0x1,
	FriendEntry = 0x2,
	CarnagePlayerEntry = 0x4,
	MeEntry = 0x8,
};
