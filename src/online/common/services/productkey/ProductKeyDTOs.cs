/*
 * Defines the product key messages for listing products, listing redemptions and redeeming a key.
 * All are posted to authenticated routes, and redemption is also open to external authentication.
 */
namespace online.common.services.productkey
{
    /// <summary>
    /// Redeems the product key in the route's {prodKey} token.
    /// </summary>
    [RhRoute("/productkey/redeem/{prodKey}", "POST")]
    [RhAuthenticated(AllowExternalAuth = true)]
    public class RedeemProductKeyRequest
    {
    }

    public class RedeemProductKeyResponse
    {
        public enum Result
        {
            /// <summary>
            /// Undefined is the zero value, so a result that was never set reads as Undefined
            /// rather than Success.
            /// </summary>
            Undefined,
            Success,
            Failure_KeyUnknown,
            Failure_KeyInUse,
            Failure_KeyExpired
        }

        /// <summary>
        /// The outcome of the redeem call; only Success means the key was taken.
        /// </summary>
        public Result result { get; set; }
        public ProductKeyRedemption[] productKeyRedemptions { get; set; }
    }

    public class ProductDTO
    {
        public string productDescription { get; set; }
    }

    /// <summary>
    /// A redeemed key and the product it gave.
    /// </summary>
    public class ProductKeyRedemption
    {
        public ProductDTO product { get; set; }
    }

    [RhRoute("/productkey/products", "POST")]
    [RhAuthenticated]
    public class GetProductsRequest
    {
    }

    public class GetProductsResponse
    {
        public ProductDTO[] products { get; set; }
    }

    [RhRoute("/productkey/redemptions", "POST")]
    [RhAuthenticated]
    public class GetProductKeyRedemptionsRequest
    {
    }

    public class GetProductKeyRedemptionsResponse
    {
        public ProductKeyRedemption[] productKeyRedemptions { get; set; }
    }
}
