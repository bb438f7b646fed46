using System;

namespace TalviNia.Store.Ads
{
	/// <summary>
	/// The outcome comes back through onShowAdResult rather than a return value. sku selects what
	/// the ad is for.
	/// </summary>
	public interface IAdProvider
	{
		/// <summary>
		/// The ad provider must make the api calls required to:
		/// 1. Make the promise/guarantee/whatever to hand the reward wherever it needs to go
		/// 2. Get approval for showing an ad
		/// 3. Show the technical mechanism providing the ad (ex. video, offerwall, API call, whatever)
		/// </summary>
		void showAd(string sku, System.Action<AdProviderResult> onShowAdResult);
	}
}
