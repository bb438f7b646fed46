/// <summary>
/// Separates in-game friends from external social network friends, with Undefined as the zero
/// default.
/// </summary>
public enum FriendType
{
	Undefined,
	GARLETORFriend,
	ExternalSocialNetwork,
}
