/*
 * Tag strings that mark gear as bought with hard currency, with soft currency, or in a bundle.
 */
namespace GameConst
{
	static class GearTags
	{
		public const string HARD_CURRENCY_PURCHASE = "hardCurrencyPurchase";
		
		public const string SOFT_CURRENCY_PURCHASE = "softCurrencyPurchase";
		
		public const string BUNDLE_PURCHASE = "bundlePurchase";
	}
	
}
