/*
 * Looks up price data by product id: a localized price string, a price record, an ISO currency
 * symbol, and whether the id exists at all.
 */
using online.common.services.iap;

namespace Unibill.Impl
{
    public interface IPriceListProvider
    {
        string GetLocalizedPrice(string productId);
        PurchasePriceDTO GetPrice(string productId);
        string GetISOCurrencySymbol(string productId);
        bool ProductIdExists(string productId);
    }
}
