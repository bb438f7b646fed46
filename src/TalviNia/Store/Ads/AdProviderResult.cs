/*
 * Ad provider outcomes: zero means Unknown, and Success is listed last.
 */
namespace TalviNia.Store.Ads
{
	public enum AdProviderResult
	{
		Unknown = 0,
		Failure_NoneAvailable,
		Failure_UserCancelled,
		Failure_Unknown,

		Success
	}
}
