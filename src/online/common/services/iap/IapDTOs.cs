using online.common.services.itemtx;
using TalviNia.Store;

namespace online.common.services.iap
{
    /// <summary>
    /// Starts the store: the user on the platform's store, and the catalogs to load.
    /// </summary>
    [RhRoute("/iap/start", "POST")]
    [RhAuthenticated]
    public class StartIapSystemRequest
    {
        public string platformUserId { get; set; }
        public string[] catalogNames { get; set; }
    }

    /// <summary>
    /// The store's catalogs and every item in them with its price.
    /// </summary>
    public class StartIapSystemResponse
    {
        public PurchaseItem[] purchaseItems { get; set; }
        public PurchaseCatalog[] catalogs { get; set; }
    }

    /// <summary>
    /// A product's price in the platform store's currency.
    /// </summary>
    public class PurchasePriceDTO
    {
        public string Sku { get; set; }
        public decimal Price { get; set; }
        public string Currency { get; set; }
    }

    /// <summary>
    /// A real-money purchase to verify: the store's receipt for the product.
    /// </summary>
    public class PurchaseRequest
    {
        public string productId { get; set; }
        public string receipt { get; set; }
        public float price { get; set; }
        public string currency { get; set; }
        public string cookie { get; set; }
    }

    [RhRoute("/iap/verify", "POST")]
    [RhAuthenticated]
    public class VerifyPurchaseRequest
    {
        public PurchaseClientType purchaseClientType { get; set; }
        public PurchaseRequest[] requests { get; set; }
    }

    /// <summary>
    /// The verdict on one purchase; "SUCCESS" grants the item through itemTxOutput.
    /// </summary>
    public class PurchaseResult
    {
        public string result { get; set; }
        public string productId { get; set; }
        public float priceInUSD { get; set; }
        public ItemTxResponse.TxOutputDTO itemTxOutput { get; set; }
    }

    public class VerifyPurchaseResponse
    {
        public PurchaseResult[] results { get; set; }
    }

    /// <summary>
    /// A purchase paid with the game's own currency.
    /// </summary>
    public class VCPurchaseRequest
    {
        public string productId { get; set; }
        public string cookie { get; set; }
    }

    [RhRoute("/iap/verifyvc", "POST")]
    [RhAuthenticated]
    public class VerifyVCPurchaseRequest
    {
        public VCPurchaseRequest[] requests { get; set; }
    }

    /// <summary>
    /// The verdict on one currency purchase: "SUCCESS" or "ITEMTX_FAILED", the item changes, and
    /// the purchase item as it now stands in its catalog.
    /// </summary>
    public class VCVerifyPurchaseResult
    {
        public string result { get; set; }
        public ItemTxResponse.TxOutputDTO itemTxOutput { get; set; }
        public PurchaseItem PurchaseItemTxDTO { get; set; }
    }

    public class VerifyVCPurchaseResponse
    {
        public VCVerifyPurchaseResult[] results { get; set; }
    }

    [RhRoute("/iap/claimescrow", "POST")]
    [RhAuthenticated]
    public class ClaimEscrowRewardsRequest
    {
    }

    public class ClaimEscrowRewardsResponse
    {
        public ItemTxResponse.TxOutputDTO itemTxOutput { get; set; }
    }

    /// <summary>
    /// A catalog as the client holds it: its name and the version of the copy it has.
    /// </summary>
    public class CatalogUID
    {
        public string name { get; set; }
        public int version { get; set; }
    }

    [RhRoute("/iap/catalogs", "POST")]
    [RhAuthenticated]
    public class GetCatalogsRequest
    {
        public CatalogUID[] catalogs { get; set; }
    }

    public class GetCatalogsResponse
    {
        public PurchaseCatalog[] catalogs { get; set; }
    }

    public class AddPendingPurchaseResponse
    {
    }

    public class CancelPendingPurchaseResponse
    {
    }
}
