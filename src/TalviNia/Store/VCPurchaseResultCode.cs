namespace TalviNia.Store
{
	// Common set of result codes for VC purchasing operations
	public enum VCPurchaseResultCode
	{
		/// <summary>
		/// Unknown is 0, so an unassigned result never reads as Success.
		/// </summary>
		Unknown = 0,
		Success,
		/// <summary>
		/// Apart from Unknown, every value other than Success carries the Failed_ prefix.
		/// </summary>
		Failed_ServerUnreachable,
		Failed_ItemTxInsufficientFunds,
		Failed_GenericError,
		Failed_UserCancelled,
		Failed_ItemTxCommFailure
	}
}
