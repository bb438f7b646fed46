/*
 * Ad flow outcomes: Unknown is zero, failures come before successes.
 */
namespace TalviNia.Store.Ads
{
	public enum AdFlowResultCode
	{
		Unknown = 0,
		Failed_ProviderFailure,
		Failed_UserCancelled,
		Failed_NoneAvailable,

		Success_NoEscrowRewardsClaimed,
		Success_EscrowRewardsClaimed
	}
}
