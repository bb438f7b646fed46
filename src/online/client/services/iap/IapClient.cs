/*
 * Builds the store's service requests: starting the store system, verifying real-money and
 * game-currency purchases, claiming escrowed rewards and fetching catalogs. Each method returns a
 * request made by the shared request factory. Only the start call attaches a success handler, so
 * every other result goes only to whoever handles the returned request.
 */
using System.Linq;
using online.client.bootstrap;
using online.common.services.iap;

namespace online.client.services.iap
{
    /// <summary>
    /// Store calls: starting the store, verifying real-money and game-currency purchases,
    /// claiming escrowed rewards and refreshing catalogs. The store's state (catalogs, prices) is
    /// kept by the game's IAPManager, not here.
    /// </summary>
    public class IapClient : AbstractServiceClient, IIapClient
    {
        public IapClient(RequestFactory requestFactory) : base(requestFactory)
        {
        }

        /// <summary>
        /// Starts from a start answer that came with another call; the client keeps nothing of it.
        /// </summary>
        public void Start(StartIapSystemResponse resp)
        {
        }

        /// <summary>
        /// Uses the void Start overload as its success handler, so a start answered by this call
        /// and one that came with another call go through the same method.
        /// </summary>
        public IServiceRequest<StartIapSystemResponse> Start(StartIapSystemRequest request)
        {
            return CreatePostServiceRequest<StartIapSystemRequest, StartIapSystemResponse>()
                .WithPostBody(request)
                .WithSuccessHandler(Start);
        }

        public IServiceRequest<VerifyPurchaseResponse> VerifyPurchase(PurchaseClientType clientType, PurchaseRequest[] requests)
        {
            return CreatePostServiceRequest<VerifyPurchaseRequest, VerifyPurchaseResponse>()
                .WithPostBody(new VerifyPurchaseRequest { purchaseClientType = clientType, requests = requests });
        }

        /// <summary>
        /// Wraps one purchase into a one-element array and sends it through the batch overload, so
        /// a single verification and a batch share one request shape.
        /// </summary>
        public IServiceRequest<VerifyPurchaseResponse> VerifyPurchase(PurchaseClientType clientType, string productId, string receipt, float price, string currency, string cookie)
        {
            return VerifyPurchase(clientType, new[] { new PurchaseRequest { productId = productId, receipt = receipt, price = price, currency = currency, cookie = cookie } });
        }

        public IServiceRequest<VerifyVCPurchaseResponse> VerifyVCPurchase(VCPurchaseRequest[] requests)
        {
            return CreatePostServiceRequest<VerifyVCPurchaseRequest, VerifyVCPurchaseResponse>()
                .WithPostBody(new VerifyVCPurchaseRequest { requests = requests });
        }

        public IServiceRequest<ClaimEscrowRewardsResponse> ClaimAllEscrowRewards()
        {
            // Sets no post body of its own.
            return CreatePostServiceRequest<ClaimEscrowRewardsRequest, ClaimEscrowRewardsResponse>();
        }

        public IServiceRequest<GetCatalogsResponse> RefreshCatalogs(string[] names)
        {
            // Turns each name into a catalog id that carries only that name. A null array makes
            // Select throw ArgumentNullException before any request is built.
            return RefreshCatalogs(names.Select(x => new CatalogUID { name = x }).ToArray());
        }

        public IServiceRequest<GetCatalogsResponse> RefreshCatalogs(CatalogUID[] names)
        {
            return CreatePostServiceRequest<GetCatalogsRequest, GetCatalogsResponse>()
                .WithPostBody(new GetCatalogsRequest { catalogs = names });
        }
    }
}
