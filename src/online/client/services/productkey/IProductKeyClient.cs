/*
 * Declares client requests to list products, list past product key redemptions and redeem a key,
 * each as a pending typed IServiceRequest.
 */
namespace online.client.services.productkey
{
	using online.client.bootstrap;
	using online.common.services.productkey;

	public interface IProductKeyClient
	{
		IServiceRequest<GetProductsResponse> GetProducts();
		IServiceRequest<GetProductKeyRedemptionsResponse> GetProductKeyRedemptions();
		IServiceRequest<RedeemProductKeyResponse> RedeemProductKey(string prodKey);
	}
}
