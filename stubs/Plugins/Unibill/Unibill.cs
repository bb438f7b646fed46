// Stand-in for Unibill, written for this project from its callers: not the library's code.
// No platform store is reachable here: PlatformBillingService answers every purchase unpaid and
// restores nothing, so no purchase can go through it.

/// <summary>
/// A product that can be bought.
/// </summary>
public class PurchasableItem
{
}

namespace Unibill.Impl
{
    /// <summary>
    /// Receives a billing service's results.
    /// </summary>
    public interface IBillingServiceCallback
    {
        void onSetupComplete(bool available);

        void onPurchaseSucceeded(string productId, string transactionId, string receipt);

        void onPurchaseFailed(string productId);
    }

    /// <summary>
    /// The billing of the platform's store. There is no store here: setup reports billing
    /// available, every purchase ends unpaid, nothing is restored and no receipt is held.
    /// </summary>
    public class PlatformBillingService : IBillingService
    {
        private IBillingServiceCallback biller;

        public void initialise(IBillingServiceCallback biller)
        {
            this.biller = biller;
            biller.onSetupComplete(true);
        }

        public void purchase(TalviNia.Store.PurchaseItem item, string developerPayload)
        {
            biller.onPurchaseFailed(item.sku);
        }

        public void finishTransaction(string transactionId)
        {
        }

        public void restoreTransactions()
        {
        }

        public bool hasReceipt(string forItem)
        {
            return false;
        }

        public string getReceipt(string forItem)
        {
            return null;
        }
    }

    /// <summary>
    /// The Google Play billing plug-in.
    /// </summary>
    public interface IRawGooglePlayInterface
    {
    }

    /// <summary>
    /// The Amazon Appstore billing plug-in.
    /// </summary>
    public interface IRawAmazonAppStoreBillingInterface
    {
    }

    /// <summary>
    /// The Samsung Apps billing plug-in.
    /// </summary>
    public interface IRawSamsungAppsBillingService
    {
    }

    /// <summary>
    /// The App Store billing plug-in.
    /// </summary>
    public interface IStoreKitPlugin
    {
    }

    /// <summary>
    /// One field of an HTTP post.
    /// </summary>
    public class PostParameter
    {
    }
}
