namespace TalviNia.Store
{
	/// <summary>
	/// What an IVCPurchaseProvider reports when a virtual-currency purchase ends.
	/// </summary>
	public class VCPurchaseProviderResult
	{
		public enum Code
		{
			Success,
			Failed_InsufficientCurrency,
			Failed_ServerUnreachable,
			Failed_UnknownError
		}

		public PurchaseItem purchaseItem;
		public Code resultCode;
		public string debugReason;
	}
}
