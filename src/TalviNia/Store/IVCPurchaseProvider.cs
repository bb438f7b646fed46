using System;

namespace TalviNia.Store
{
	/// <summary>
	/// Purchases paid in the virtual currency named by the item.
	/// </summary>
	public interface IVCPurchaseProvider
	{
		/// <summary>
		/// Purchase the given item with the vc currency denoted within the item
		/// </summary>
		/// <param name="onPurchaseComplete">
		/// Action that returns a "did the purchase succeed?" result code when the purchase flow finishes.
		/// </param>
		void PurchaseVCItem (PurchaseItem purchaseItem, System.Action<VCPurchaseProviderResult> onPurchaseComplete);

		/// <summary>
		/// Lets a caller test funds for the item before calling PurchaseVCItem.
		/// </summary>
		bool HasSufficientFunds (PurchaseItem purchaseItem);
	}
}
