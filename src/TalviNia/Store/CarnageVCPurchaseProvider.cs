/*
 * Buys store items with virtual currency for the store flow. It checks funds against
 * item-transaction parameters, sends the purchase as a reward-buy request, and reports the outcome
 * through a caller-supplied callback. PurchaseVCItem stores the item and callback in fields, and
 * the two item-transaction handlers below read them. So a handler must run only after
 * PurchaseVCItem has set those fields. Each path wraps its outcome in a VCPurchaseProviderResult.
 */
using System;
using System.Linq;
using online.common;
using online.common.services.itemtx;
using UnityEngine;
using Rules;

namespace TalviNia.Store {
public class CarnageVCPurchaseProvider : IVCPurchaseProvider {

	private PurchaseItem purchaseItem;
	private Action<VCPurchaseProviderResult> onPurchaseComplete;

	public bool HasSufficientFunds (PurchaseItem purchaseItem) 
	{
		var ItemTxParamsForItemTx = Singleton<IAPManager>.Instance.ItemTxClient.GetItemTxParamsFromItemTxId(purchaseItem.itemTx_id);
		// The cost entry is the first parameter whose change times quantity is negative. For
		// example, change -50 and quantity 2 give -100, so 100 is needed, which is checked against
		// the balance of in_ItemDef_id. First throws if no parameter is negative.
		var data = ItemTxParamsForItemTx.Where(itemTx => itemTx.outChangeQuantity * purchaseItem.quantity < 0).First();
		
		return ((-1 * data.outChangeQuantity * purchaseItem.quantity) <= Singleton<IAPManager>.Instance.ItemTxClient.GetItemDefQuantity(data.in_ItemDef_id));
	}

	public void PurchaseVCItem(PurchaseItem purchaseItem, Action<VCPurchaseProviderResult> onPurchaseComplete) {
		this.purchaseItem = purchaseItem;
		this.onPurchaseComplete = onPurchaseComplete;
		// The same integer id looks up the wargear for the analytics event and is sent to
		// BuyReward.
		int itemTxId = (int)purchaseItem.itemTx_id;
		var wargear = RulesManager.Instance().GetByID<Wargear>(itemTxId, true);
		
		CarnageLeanplum.VirtualCurrencyPurchaseRewardEvent(wargear, "Purchase Item");

		Singleton<LucyRequestDispatcher>.Instance.Call(
			CarnageOnlineManager.Instance.Client.PlayerClient.BuyReward(itemTxId).WithSuccessHandler((resp) => {
				// An empty error message counts as success. Rewards are applied to the client
				// before the callback runs.
				if (string.IsNullOrEmpty(resp.errorMessage)) {
					Singleton<GameManager>.Instance.UpdateClientRewards(resp.rewards, "Virtual Currency Purchase");
					onPurchaseComplete(new VCPurchaseProviderResult() {
						purchaseItem = purchaseItem,
						resultCode = VCPurchaseProviderResult.Code.Success,
						debugReason = "Success?!"});
				} else {
					onPurchaseComplete(new VCPurchaseProviderResult() {
						purchaseItem = purchaseItem,
						resultCode = VCPurchaseProviderResult.Code.Failed_UnknownError,
						debugReason = resp.errorMessage});
				}
				// The waiting screen is popped after the callback in both branches.
				ScreenManager.Instance.PopScreen<WaitingScreen>();
			}), "lucyDiedInAFireMessage", "lucyDiedInAFireTitle", false
		);
	}

	private void OnStaminaPurchaseComplete(ItemTxResponse itemTxResponse) {
		// Single throws unless the response holds exactly one instance output.
		switch (itemTxResponse.txOutput.txInstanceOutputs.Single ().result) {
		case ItemTxResponse.Result.Success:
			onPurchaseComplete (new VCPurchaseProviderResult () { 
				purchaseItem = purchaseItem, 
				resultCode = VCPurchaseProviderResult.Code.Success, 
				debugReason = "Success" });
		break;
		case ItemTxResponse.Result.Failure_RequirementsNotMet:
			onPurchaseComplete(new VCPurchaseProviderResult() { 
				purchaseItem = purchaseItem, 
				resultCode = VCPurchaseProviderResult.Code.Failed_InsufficientCurrency, 
				debugReason = "Requirements not met"});
		break;
		default:
			onPurchaseComplete(new VCPurchaseProviderResult() {
			purchaseItem = purchaseItem,
			resultCode = VCPurchaseProviderResult.Code.Failed_UnknownError,
			debugReason = "Unknown ItemTx Error"});
		break;
		}
	}

	private bool OnStaminaPurchaseFailed(online.client.bootstrap.IRequestInfo failedRequest, int reason, string description) {
		online.common.ApplicationCode applicationCode = reason.ToApplicationCode();

		GARLETORDebug.LogError ("Virtual Currency ItemTxPurchaseProvider RequestFailed, error: " + applicationCode + failedRequest.EndpointUrl);
		// Every failed request reports ServerUnreachable, whatever the reason code.
		onPurchaseComplete(new VCPurchaseProviderResult() { purchaseItem = purchaseItem, resultCode = VCPurchaseProviderResult.Code.Failed_ServerUnreachable, debugReason = "ItemTxPurchaseProvider RequestFailed, error: " + applicationCode + failedRequest.EndpointUrl});
		return true;
	}
}
}
