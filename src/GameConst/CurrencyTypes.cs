/*
 * String keys for currency balances and for their levels. Each of the first three keys has a level
 * key formed by appending Level to its value, such as PvPCurrency and PvPCurrencyLevel.
 */
namespace GameConst
{
	public static class CurrencyTypes
	{
		public const string PREMIUM_CURRENCY = "PremiumCurrency";	// replaced by eon
		public const string CURRENCY = "Currency";		// replaced by accord
		public const string PVP_CURRENCY = "PvPCurrency";		// replaced by reclaimed
		public const string PREMIUM_CURRENCY_LEVEL = "PremiumCurrencyLevel";
		public const string CURRENCY_LEVEL = "CurrencyLevel";
		public const string PVP_CURRENCY_LEVEL = "PvPCurrencyLevel";
		public const string STAMINA_CURRENCY = "Stamina";
	}
}
