/*
 * Store backends implement this contract: initialise with a callback biller, purchase, finish or
 * restore transactions, and look up receipts by item identifier.
 */
using TalviNia.Store;

namespace Unibill.Impl {
	public interface IBillingService {
		void initialise (IBillingServiceCallback biller);
		void purchase(PurchaseItem item, string developerPayload);
		void finishTransaction(string transactionId);
		void restoreTransactions ();
		bool hasReceipt(string forItem);
		string getReceipt(string forItem);
	}
}
