/*
 * Defines what a platform store implements for StoreManager. Product lookup, purchase, consume and
 * restore report back through the delegates declared here rather than through return values. The
 * transaction-data, revalidation and purchase-callback hooks are virtual and empty by default, so
 * an implementation overrides them only when it keeps transaction records. Deriving from
 * MonoBehaviour lets implementations run coroutines, as EditorStore does for purchases.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalviNia
{
	public abstract class StoreCallbacks : MonoBehaviour
	{
		public delegate void RequestProductInfoCallback(List<StoreManager.StoreProduct> products);
		/// <summary>
		/// Has the same signature as StoreManager.PurchaseProductCallback, which lets StoreManager
		/// pass its private relay method wherever this delegate is expected.
		/// </summary>
		public delegate void PurchaseProductCallback(string uniqueID, StoreManager.PurchaseState response, object responseData, string originalJson, string signature);
		public delegate void ConsumeProductCallback(string uniqueID, bool consumed);
		public delegate void AllProductsRestoredCallback(StoreManager.PurchaseState state);

		public delegate void StoreTransactionDataCallback(StoredTransaction trans);
		public delegate void UpdateTransactionDataCallback(string transactionId, StoredTransactionState newState);
		public delegate void SaveTransactionDataCallback();
		public delegate void RevalidationCompleteCallback();
		public delegate void SetupForRevalidationCallback(string itemId);

		public abstract void Initialize();

		public abstract void Destroy();

		public abstract bool CanMakePayments();

		public abstract void RequestProductInfo(string[] productIdentifiers, RequestProductInfoCallback callback);

		public abstract void PurchaseProduct(string uniqueid, PurchaseProductCallback callback);

		public abstract void ConsumeProduct(string uniqueid, ConsumeProductCallback callback);

		public abstract void RestoreAllPurchases(string[] productIdentifiers, PurchaseProductCallback callback, AllProductsRestoredCallback allProductsRestoredCB);

		public abstract string GetPaymentProvider();

		public abstract bool HasProductInventory(string productId);

		public virtual void InitializeTransactionDataCallbacks(StoreTransactionDataCallback storeCallback, UpdateTransactionDataCallback updateCallback, SaveTransactionDataCallback saveCallback,
			SetupForRevalidationCallback revalidateCallback)
		{ }


		public virtual void RevalidateTransaction(StoredTransaction trans, StoreManager.StoreProduct productInfo, RevalidationCompleteCallback callback)
		{ }

		public virtual void SetPurchaseCallback(PurchaseProductCallback callback)
		{ }
	}
}
