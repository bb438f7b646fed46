// Stand-in for Unibill, written for this project from its callers: not the library's code.
// Nothing in the game calls Unibill's billing: its store interfaces name these types only, and
// no purchase can go through them.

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
