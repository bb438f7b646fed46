/*
 * Wraps one StoreCallbacks implementation behind a singleton. Initialize stores the implementation
 * and the caller's products callback, then either requests product info or, when payments are
 * unavailable, reports an empty list. Returned products have their cost recomputed from the price
 * string and are kept for case-insensitive lookup. Purchase and restore results pass through
 * PurchaseProductCB to a single stored caller callback, and every other method needs Initialize to
 * have run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TalviNia
{
	public class StoreManager : Singleton<StoreManager>
	{
		public class StoreProduct
		{
			public string identifier;
			public string currencyCode;
			public string price;
			public float cost;
		}

		public enum PurchaseState
		{
			Successful = 0,
			Failed = 1,
			Cancelled = 2,
			AlreadyOwned = 3,
		}

		public delegate void ProductsInitializedCallback(int numProductsFound);
		public delegate void PurchaseProductCallback(string uniqueid, PurchaseState response, object responseData, string originalJson, string signature);
		public delegate void SetupStoreCallback(ProductsInitializedCallback callback);

		private StoreCallbacks m_storeCallbacks;
		private List<StoreProduct> m_availableProducts;
		/// <summary>
		/// One field serves all purchase flows: PurchaseProduct, RestoreAllProductPurchases and
		/// SetPurchaseCallback each replace it, so a result from an earlier pending purchase
		/// reaches whichever callback was set last.
		/// </summary>
		private PurchaseProductCallback m_purchaseProductCallback;
		private ProductsInitializedCallback m_productsInitializedCallback;

		public void Initialize(StoreCallbacks storeCallbacks, string[] productIdentifiers, ProductsInitializedCallback callback)
		{
			m_storeCallbacks = storeCallbacks;
			m_productsInitializedCallback = callback;
			m_storeCallbacks.Initialize();

			if( CanMakePayments() )
			{
				m_storeCallbacks.RequestProductInfo(productIdentifiers, RequestProductInfoCB);
			}
			else
			{
				// Passing null makes the products callback report zero found and leaves an empty
				// product list.
				RequestProductInfoCB(null);
			}
		}

		public void InitializeTransactionDataCallbacks(StoreCallbacks.StoreTransactionDataCallback storeCallback, StoreCallbacks.UpdateTransactionDataCallback updateCallback, StoreCallbacks.SaveTransactionDataCallback saveCallback,
			StoreCallbacks.SetupForRevalidationCallback revalidationCallback)
		{
			m_storeCallbacks.InitializeTransactionDataCallbacks(storeCallback, updateCallback, saveCallback, revalidationCallback);
		}

		public void SetPurchaseCallback(PurchaseProductCallback callback)
		{
			m_purchaseProductCallback = callback;
			m_storeCallbacks.SetPurchaseCallback(PurchaseProductCB);
		}

		public void RevalidateTransaction(StoredTransaction trans, StoreCallbacks.RevalidationCompleteCallback revalidationCompleteCallback)
		{
			StoreProduct productInfo = GetProductInfo(trans.productId);
			m_storeCallbacks.RevalidateTransaction(trans, productInfo, revalidationCompleteCallback);
		}

		public void CleanUp()
		{
			m_storeCallbacks.Destroy();
		}

		public bool CanMakePayments()
		{
			return m_storeCallbacks.CanMakePayments();
		}

		public StoreProduct GetProductInfo(string productID)
		{
			// Returns null and logs an error when no identifier matches or when no products have
			// arrived yet; both sides are lowercased, so "Sword" matches an identifier stored as
			// "sword".
			if( m_availableProducts != null )
			{
				foreach( StoreProduct product in m_availableProducts )
				{
					if( product.identifier.ToLower().Equals(productID.ToLower()) )
					{
						return product;
					}
				}
			}

			GARLETORDebug.LogError("[StoreManager] There is no store data for item : " + productID);
			return null;
		}

		public void PurchaseProduct(string uniqueid, PurchaseProductCallback callback)
		{
			m_purchaseProductCallback = callback;
			m_storeCallbacks.PurchaseProduct(uniqueid, PurchaseProductCB);
		}

		public void ConsumeProduct(string uniqueid, StoreCallbacks.ConsumeProductCallback callback)
		{
			m_storeCallbacks.ConsumeProduct(uniqueid, callback);
		}

		public void RestoreAllProductPurchases(string[] productIdentifiers, PurchaseProductCallback callback, StoreCallbacks.AllProductsRestoredCallback allProductsCB)
		{
			m_purchaseProductCallback = callback;
			m_storeCallbacks.RestoreAllPurchases(productIdentifiers, PurchaseProductCB, allProductsCB);
		}

		public string GetPaymentProvider()
		{
			return m_storeCallbacks.GetPaymentProvider();
		}

		public bool HasProductInventory(string productId)
		{
			return m_storeCallbacks.HasProductInventory(productId);
		}

		private void RequestProductInfoCB(List<StoreProduct> products)
		{
			if( products != null )
			{
				foreach( StoreProduct product in products )
				{
					// The cost supplied by the store is replaced by the number parsed from its
					// display price, so the value EditorStore sets is recomputed here.
					product.cost = ParseCurrencyString(product.price);
				}

				m_availableProducts = products;
				m_productsInitializedCallback(products.Count);
			}
			else
			{
				m_availableProducts = new List<StoreProduct>();
				m_productsInitializedCallback(0);
			}
		}

		/// <summary>
		/// Keeps only digits and separators, turns every separator into '.', then rebuilds the
		/// number from the right, inserting a decimal point only when exactly two characters have
		/// been collected. Example: "1,234.56" becomes "1.234.56", with parts 1, 234 and 56, which
		/// build "56", then "234.56", then "1234.56". A price with no separator, such as "$5",
		/// parses as 5.
		/// </summary>
		private float ParseCurrencyString(string s)
		{
			float value = 0f;

			string digits = Regex.Replace(s, "[^0-9.,:]", string.Empty);
			digits = Regex.Replace(digits, ",", ".");
			digits = Regex.Replace(digits, ":", ".");

			string[] parts = digits.Split('.');
			string normalized = string.Empty;

			for( int i = parts.Length - 1; i >= 0; i-- )
			{
				if( normalized.Length == 2 )
				{
					normalized = parts[i] + "." + normalized;
				}
				else
				{
					normalized = parts[i] + normalized;
				}
			}

			// If parsing fails, TryParse sets value to 0, and that is returned.
			float.TryParse(normalized, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			return value;
		}

		private void PurchaseProductCB(string uniqueid, PurchaseState response, object responseData, string originalJson, string signature)
		{
			m_purchaseProductCallback(uniqueid, response, responseData, originalJson, signature);
		}
	}
}

public class StoredTransaction
{
	public string itemId;
	public string productId;
	public string transactionId;
	public string transactionReceipt;
	/// <summary>
	/// Stored as an int for persistence, with the constructor casting the enum; TransactionData
	/// revalidates transactions whose value here is 0.
	/// </summary>
	public int transactionState;
	
	public StoredTransaction(string _itemId, string _productId, string _transactionId, string _transactionReceipt, StoredTransactionState _transactionState)
	{
		itemId = _itemId;
		productId = _productId;
		transactionId = _transactionId;
		transactionReceipt = _transactionReceipt;
		transactionState = (int)_transactionState;
	}
}
