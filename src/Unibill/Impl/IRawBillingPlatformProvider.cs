/*
 * Gives access to each raw platform billing interface (Google Play, Amazon, StoreKit, Samsung),
 * plus a level-load listener and an HTTP client built from an IUtil.
 */
using Uniject;

namespace Unibill.Impl
{
    public interface IRawBillingPlatformProvider
    {
        IRawGooglePlayInterface getGooglePlay();
        IRawAmazonAppStoreBillingInterface getAmazon();
        IStoreKitPlugin getStorekit();
        IRawSamsungAppsBillingService getSamsung();
        ILevelLoadListener getLevelLoadListener ();
        IHTTPClient getHTTPClient(IUtil util);
    }
}
