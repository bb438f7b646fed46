/*
 * Buys a store item with virtual currency. It can check funds against the local item cache, sends
 * one verify request to the IAP service, and reports the outcome through a callback.
 * PurchaseVCItem stores the item and the callback in fields that the response handlers read later.
 * A second call made before the reply arrives replaces both fields.
 */
using online.common;
using online.common.services.iap;
using online.common.services.itemtx;
using online.client;
using online.client.bootstrap;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalviNia.Store
{
	internal class VirtualCurrencyPurchaseProvider : TalviNia.Store.IVCPurchaseProvider
	{
		private PurchaseItem _purchaseItem;
		private Action<VCPurchaseProviderResult> _onPurchaseComplete;

		public VirtualCurrencyPurchaseProvider()
		{
		}

		/// <summary>
		/// Reads the cost from the transaction parameters and compares it with the quantity held of
		/// the paying item definition. First() throws when no parameter has a negative product.
		/// </summary>
		public bool HasSufficientFunds( PurchaseItem purchaseItem )
		{
			//get an itemtx that has positive ItemDef and negative currency amounts
			List<ItemTxParamDTO> itemTxParams = IAPManager.Instance.ItemTxClient.GetItemTxParamsFromItemTxId( purchaseItem.itemTx_id );
			ItemTxParamDTO selectedItemTx = itemTxParams.Where( itemTx => itemTx.outChangeQuantity * purchaseItem.quantity < 0 ).First();

			// For example, outChangeQuantity -50 with quantity 2 gives -100. The purchase needs
			// 100, so this returns true only if 100 or more are held.
			if( -1 * selectedItemTx.outChangeQuantity * purchaseItem.quantity <= IAPManager.Instance.ItemTxClient.GetItemDefQuantity( selectedItemTx.in_ItemDef_id ) )
			{
				return true;
			}
			return false;
		}

		public void PurchaseVCItem( PurchaseItem purchaseItem, Action<VCPurchaseProviderResult> onPurchaseComplete )
		{
			_purchaseItem = purchaseItem;
			_onPurchaseComplete = onPurchaseComplete;
			// The request holds a single entry carrying the item's cookie and sku.
			VCPurchaseRequest[] requests = new VCPurchaseRequest[1];
			requests[ 0 ] = new VCPurchaseRequest( );
			requests[ 0 ].cookie = purchaseItem.cookie;
			requests[ 0 ].productId = purchaseItem.sku;

			IServiceRequest<VerifyVCPurchaseResponse> request = IAPManager.Instance.IapClient.VerifyVCPurchase( requests );
			// A null request means nothing was sent, so the callback fires at once, before this
			// method returns.
			if( request == null )
			{
				_onPurchaseComplete( new VCPurchaseProviderResult( )
					{
						purchaseItem = purchaseItem,
						resultCode = VCPurchaseProviderResult.Code.Failed_ServerUnreachable,
						debugReason = "ItemTxPurchaseProvider RunItemTx failed to communicate with the server. Restart Client."
					}	);
				return;
			}
			// Exactly one of these handlers runs when the request finishes.
			request
				.WithSuccessHandler( OnVerifyComplete )
				.WithFailureHandler( OnVerifyFailure )
				.Execute( );
		}

		/// <summary>
		/// Each result first refreshes the item cache and the catalog, then maps to a result code.
		/// The callback fires once per entry in response.results.
		/// </summary>
		void OnVerifyComplete( VerifyVCPurchaseResponse response )
		{
			foreach( VCVerifyPurchaseResult purchaseResult in response.results )
			{
				// Throws when the service returned item output but there is no client to cache it.
				if( IAPManager.Instance.ItemTxClient == null && purchaseResult.itemTxOutput != null )
				{
					throw new Exception( "ERROR - IAPManager ItemTxClient is null, but purchaseResult included an itemTxOutput!" );
				}
				if( IAPManager.Instance.ItemTxClient != null && purchaseResult.itemTxOutput != null )
				{
					IAPManager.Instance.ItemTxClient.UpdateUserCache( purchaseResult.itemTxOutput );
				}
				// The catalog is updated only when a catalog name is present and non-empty.
				if( purchaseResult.PurchaseItemTxDTO != null && purchaseResult.PurchaseItemTxDTO.catalogName != null && purchaseResult.PurchaseItemTxDTO.catalogName != string.Empty )
				{
					IAPManager.Instance.UpdateCatalogWithPurchaseItemTxDTO( purchaseResult.PurchaseItemTxDTO );
				}

				// "SUCCESS" maps to Success and "ITEMTX_FAILED" to Failed_InsufficientCurrency.
				// Any other string is reported as Failed_UnknownError.
				switch( purchaseResult.result )
				{
				case "SUCCESS":
					_onPurchaseComplete( new VCPurchaseProviderResult( )
						{
							purchaseItem = _purchaseItem,
							resultCode = VCPurchaseProviderResult.Code.Success,
							debugReason = "Success"
						}	);
					break;
				case "ITEMTX_FAILED":
					_onPurchaseComplete( new VCPurchaseProviderResult( )
						{
							purchaseItem = _purchaseItem,
							resultCode = VCPurchaseProviderResult.Code.Failed_InsufficientCurrency,
							debugReason = "Requirements not met"
						}	);
					break;
				default:
					_onPurchaseComplete( new VCPurchaseProviderResult( )
						{
							purchaseItem = _purchaseItem,
							resultCode = VCPurchaseProviderResult.Code.Failed_UnknownError,
							debugReason = "Unknown ItemTx Error"
						}	);
					break;
				}
			}
		}

		/// <summary>
		/// Every failure reason is reported as Failed_ServerUnreachable, with the converted code
		/// and endpoint in the log and in debugReason.
		/// </summary>
		bool OnVerifyFailure( IRequestInfo failedRequest, int reason, string description )
		{
			ApplicationCode errorCode = reason.ToApplicationCode( );

			GARLETORDebug.LogError( "Virtual Currency VirtualCurrencyPurchaseProvider RequestFailed, error: " + errorCode + failedRequest.EndpointUrl );
			_onPurchaseComplete( new VCPurchaseProviderResult( )
				{
					purchaseItem = _purchaseItem,
					resultCode = VCPurchaseProviderResult.Code.Failed_ServerUnreachable,
					debugReason = "VirtualCurrencyPurchaseProvider RequestFailed, error: " + errorCode + failedRequest.EndpointUrl
				}	);
			return true;
		}
	}
}
