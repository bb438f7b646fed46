/*
 * Builds product key requests: listing products, listing the user's redemptions and redeeming a
 * key.
 */
using online.client.bootstrap;
using online.common.services.productkey;

namespace online.client.services.productkey
{
    /// <summary>
    /// Product key calls; the server decides whether a key is redeemable.
    /// </summary>
    public class ProductKeyClient : AbstractServiceClient, IProductKeyClient
    {
        public ProductKeyClient(RequestFactory requestFactory) : base(requestFactory)
        {
        }

        public IServiceRequest<GetProductsResponse> GetProducts()
        {
            // Sets no post body of its own.
            return CreatePostServiceRequest<GetProductsRequest, GetProductsResponse>();
        }

        public IServiceRequest<GetProductKeyRedemptionsResponse> GetProductKeyRedemptions()
        {
            return CreatePostServiceRequest<GetProductKeyRedemptionsRequest, GetProductKeyRedemptionsResponse>();
        }

        public IServiceRequest<RedeemProductKeyResponse> RedeemProductKey(string prodKey)
        {
            return CreatePostServiceRequest<RedeemProductKeyRequest, RedeemProductKeyResponse>()
                .WithUriToken("{prodKey}", prodKey);
        }
    }
}
