namespace TalviNia.Store.VirtualCurrencyPurchaseFlow
{
	/// <summary>
	/// How a virtual-currency purchase started from the store ended, for the store's UI to show.
	/// Its codes are those of VCPurchaseProviderResult.Code, in the same order.
	/// </summary>
	public class VCPurchaseFlowResult
	{
		public enum Code
		{
			Success,
			Failed_InsufficientCurrency,
			Failed_ServerUnreachable,
			Failed_UnknownError
		}

		public Code code;
	}
}
