/*
 * Reads receipts and purchasable items from a file bundle by id, with a presence check for
 * receipts.
 */
namespace Unibill.Impl {
	public interface IReceiptStore {

		bool hasItemReceiptForFilebundle (string id);
		string getItemReceiptForFilebundle(string id);
		PurchasableItem getItemFromFileBundle(string id);
	}
}
