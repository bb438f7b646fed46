/*
 * Holds the purchase prices given at construction and answers lookups by product id. GetPrice is
 * the single lookup; the localized-price, currency-code and existence queries all go through it.
 * Localized prices combine the current culture's currency format with a symbol from CurrencyTools.
 */
using System.Globalization;
using System.Linq;
using Unibill.Impl;
using online.common.services.iap;

namespace TalviNia.Store
{
	public class PriceListProvider : IPriceListProvider
	{
		private PurchasePriceDTO[] _purchasePrices;
		
		public PriceListProvider (PurchasePriceDTO[] purchasePrices)
		{
			// On null or empty input the field stays null, so GetPurchasePriceDTOs returns null.
			if (purchasePrices == null || purchasePrices.Length == 0) {
				return;
			} else {
				_purchasePrices = purchasePrices;	
			}
		}
		
		public PurchasePriceDTO GetPrice(string productId) {
			// Takes the first entry whose Sku matches; later duplicates are ignored. Returns null,
			// after logging an error, when nothing matches.
			var price = _purchasePrices.Where(x => x.Sku == productId).FirstOrDefault();
			if (price == null)
			{
				GARLETORDebug.LogError("PurchasePriceDTO not found for item: " + productId);
			}
			return price;
		}
		
		public PurchasePriceDTO[] GetPurchasePriceDTOs() {
			return _purchasePrices;
		}

        public string GetLocalizedPrice(string productId)
        {
			var priceInfoObj = GetPrice(productId);
            if (priceInfoObj == null) {
				GARLETORDebug.LogError("PurchasePriceDTO not found, so no localized price is possible for productID [" + productId + "]");
				return null;
            }

			string ret = null;
            string symbol;

            // Clone gives a writable copy, so changing its CurrencySymbol leaves the shared
            // culture data unchanged.
            NumberFormatInfo numberFormatInfo = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            bool foundSymbol = CurrencyTools.TryGetCurrencySymbol(priceInfoObj.Currency, out symbol);
            if (foundSymbol)
            {
                numberFormatInfo.CurrencySymbol = symbol;
            }

            // "c" keeps the culture's pattern and decimal places: under en-US, Currency "EUR" and
            // Price 4.99 give "€4.99". Unmapped codes keep the culture's own symbol.
            ret = priceInfoObj.Price.ToString("c", numberFormatInfo);
			return ret;
		}
		
		public string GetISOCurrencySymbol(string productId) {
			PurchasePriceDTO priceInfoObj = GetPrice(productId);
			return priceInfoObj.Currency;
		}
		
		public bool ProductIdExists(string productId) {
			return (GetPrice(productId) != null);
		}
	}
}
