/*
 * Implements the store contract for the Unity editor. Products come from the rules' wargear list
 * rather than a platform catalogue, and payments are always reported as possible. A purchase
 * completes by waiting about three seconds and then sending a verification request through the
 * online client. PurchaseProduct and the FakePurchase coroutine share the m_purchaseTime deadline,
 * and consume and restore answer at once through their callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using online.common.services.iap;
using TalviNia;

public class EditorStore : StoreCallbacks
{
	private float m_purchaseTime;

	public override void Initialize()
	{ }

	public override void Destroy()
	{ }

	public override bool CanMakePayments()
	{
		return true;
	}

	public override bool HasProductInventory(string productID)
	{
		return false;
	}

	public override void RequestProductInfo(string[] productIdentifiers, RequestProductInfoCallback callback)
	{
		List<Rules.Wargear> allWargear = Rules.RulesManager.Instance().GetAllOfType<Rules.Wargear>();
		List<StoreManager.StoreProduct> products = new List<StoreManager.StoreProduct>();

		foreach( Rules.Wargear wargear in allWargear )
		{
			// Only wargear with a nonzero cash price becomes a product; StoreManager later
			// recomputes each product's cost from this price string.
			if( wargear.cashprice != 0f )
			{
				StoreManager.StoreProduct product = new StoreManager.StoreProduct();
				product.identifier = wargear.name.ToLower();
				product.cost = wargear.cashprice;
				product.price = "$" + wargear.cashprice.ToString();
				product.currencyCode = "SIM";
				products.Add(product);
			}
		}

		callback(products);
	}

	public override void PurchaseProduct(string uniqueid, PurchaseProductCallback callback)
	{
		// The deadline is a shared field, so a second purchase started before the first wait ends
		// moves it, and both pending coroutines then wait for the later time.
		m_purchaseTime = Time.time + 3f;
		StartCoroutine(FakePurchase(uniqueid, callback));
	}

	public IEnumerator FakePurchase(string uniqueid, PurchaseProductCallback callback)
	{
		while( Time.time < m_purchaseTime )
		{
			yield return new WaitForEndOfFrame();
		}

		var request = CarnageOnlineManager.Instance.Client.IapClient.VerifyPurchase(PurchaseClientType.GOOGLE_PLAY, uniqueid, string.Empty, -1f, "SIM", "cookie")
			.WithSuccessHandler(response => callback(uniqueid, StoreManager.PurchaseState.Successful, response, null, null));

		Singleton< LucyRequestDispatcher >.Instance.Call< VerifyPurchaseResponse >(request, "LucyPurchaseError", "lucyDiedInAFireTitle", false);

		yield return null;
	}

	public override void ConsumeProduct(string uniqueid, ConsumeProductCallback callback)
	{
		callback(uniqueid, true);
	}

	public override void RestoreAllPurchases(string[] productIdentifiers, PurchaseProductCallback callback, AllProductsRestoredCallback allProductsRestoredCB)
	{
		callback(string.Empty, StoreManager.PurchaseState.Successful, null, null, null);
	}

	public override string GetPaymentProvider()
	{
		return "UnityEditor";
	}
}
