/*
 * IAP contracts. IIapClient starts the IAP system, verifies real-money and virtual-currency
 * purchases, claims all escrow rewards and refreshes catalogs. IPurchaseCommunicator adds or
 * cancels pending purchases for a platform user.
 */
using System;

using online.client.bootstrap;
using online.common.services.iap;

namespace online.client.services.iap
{
    public interface IIapClient
    {
        void Start(StartIapSystemResponse resp);
        IServiceRequest<StartIapSystemResponse> Start( StartIapSystemRequest request );
        IServiceRequest<VerifyPurchaseResponse> VerifyPurchase( PurchaseClientType clientType, PurchaseRequest[] requests );
        /// <summary>
        /// Convenience overload for a single purchase, taking product id, receipt, price, currency
        /// and cookie instead of a PurchaseRequest array.
        /// </summary>
        IServiceRequest<VerifyPurchaseResponse> VerifyPurchase( PurchaseClientType clientType, string productId, string receipt, float price, string currency, string cookie );
        IServiceRequest<VerifyVCPurchaseResponse> VerifyVCPurchase(VCPurchaseRequest[] requests);
        IServiceRequest<ClaimEscrowRewardsResponse> ClaimAllEscrowRewards();
        /// <summary>
        /// Obsolete name-based catalog refresh; its message states that it always misses the cache,
        /// so use the CatalogUID overload instead.
        /// </summary>
        [Obsolete("Deprecated in favor of caching version that uses CatalogUID[]. This version will always result in cache misses.")]
		IServiceRequest<GetCatalogsResponse> RefreshCatalogs( string[] names );
        IServiceRequest<GetCatalogsResponse> RefreshCatalogs( CatalogUID[] names );
    }

    public interface IPurchaseCommunicator
    {
		IServiceRequest<AddPendingPurchaseResponse> AddPendingPurchase( string offerToken, string language, string description, string platformUserId, PurchaseClientType purchaseClientType );
		IServiceRequest<CancelPendingPurchaseResponse> CancelPendingPurchase( string orderId, string platformUserId );
    }
}
