/*
 * Uninitialized has value 0, so a default Engine field reads as unset.
 */
namespace PelreTor
{
	public enum Engine
	{
		Uninitialized,
		Swrve,
		GameAnalytics,
		HasOffers,
		Localytics,
		Tapstream
	}
}
