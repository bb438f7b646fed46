using online.common.services.iap;

namespace TalviNia.Store
{
	/// <summary>
	/// A real-money purchase that has ended: the item, how it ended, and the server's verdict on
	/// its receipt (null when the purchase never got as far as the server).
	/// </summary>
	public class Transaction
	{
		public enum Result
		{
			SUCCESS,
			FAILED
		}

		public PurchaseItem item;
		public Result result;
		public PurchaseResult purchaseResult;
	}
}
