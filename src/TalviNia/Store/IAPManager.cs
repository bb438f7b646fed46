using System;
using System.Collections.Generic;
using System.Linq;
using online.client.services.iap;
using online.client.services.itemtx;
using online.common;
using online.common.services.iap;
using Uniject;
using Uniject.Impl;
using Unibill.Impl;

namespace TalviNia.Store
{
	/// <summary>
	/// The store: the catalogs and purchase items of the server's IAP start answer, and the
	/// catalogs the store shows as tabs. A real-money item is bought through the platform billing
	/// service (Unibill); the receipt of a paid purchase goes to the server, and each purchase ends
	/// as a Transaction handed to the game, which grants what the server's verdict gives and takes
	/// down the waiting screen that the purchase put up.
	/// </summary>
	public class IAPManager : Singleton<IAPManager>, IBillingServiceCallback
	{
		/// <summary>
		/// How purchases reported by the billing service are taken: Process sends each to the
		/// server for verification as it comes.
		/// </summary>
		public enum OnPurchaseCallbackState
		{
			Process
		}

		private Action<Transaction> m_onTransaction;
		private Action<IAPManagerState> m_onInitialized;
		private IBillingService m_billingService;
		private ILogger m_logger;
		private List<PurchaseItem> m_purchaseItems = new List<PurchaseItem>();
		private List<PurchaseCatalog> m_purchaseCatalogs = new List<PurchaseCatalog>();
		private string[] m_tabbedStoreCatalogNames = new string[0];

		public IIapClient IapClient { get; private set; }
		public ItemTxClient ItemTxClient { get; private set; }
		public IPriceListProvider PriceListProvider { get; private set; }

		/// <summary>
		/// Set once the billing service has been set up.
		/// </summary>
		public bool Initialized { get; private set; }

		public static StartIapSystemRequest getStartIapSystemRequest(string platformUserId, string[] catalogNames)
		{
			return new StartIapSystemRequest { platformUserId = platformUserId, catalogNames = catalogNames };
		}

		/// <summary>
		/// Takes the store's start answer and sets up the billing service; onInitialized hears how
		/// that went. A null billing service means the platform's, a null logger Unity's log.
		/// </summary>
		public void Initialize(IIapClient iapClient, Action<Transaction> onTransaction, Action<IAPManagerState> onInitialized,
			StartIapSystemResponse startIapSystemResponse, ItemTxClient itemTxClient, OnPurchaseCallbackState purchaseCallbackState,
			IBillingService billingService, IPriceListProvider priceListProvider, ILogger logger)
		{
			IapClient = iapClient;
			ItemTxClient = itemTxClient;
			PriceListProvider = priceListProvider;
			m_onTransaction = onTransaction;
			m_onInitialized = onInitialized;
			m_billingService = billingService ?? new PlatformBillingService();
			m_logger = logger ?? new UnityLogger { prefix = "IAPManager" };

			iapClient.Start(startIapSystemResponse);
			m_purchaseItems = new List<PurchaseItem>(startIapSystemResponse.purchaseItems ?? new PurchaseItem[0]);
			m_purchaseCatalogs = new List<PurchaseCatalog>(startIapSystemResponse.catalogs ?? new PurchaseCatalog[0]);

			m_billingService.initialise(this);
		}

		public List<PurchaseCatalog> GetAllPurchaseCatalogs()
		{
			return m_purchaseCatalogs;
		}

		public List<PurchaseItem> GetAllItems()
		{
			return m_purchaseItems;
		}

		/// <summary>
		/// The item transaction that grants the item with this sku; the sku must be a known one.
		/// </summary>
		public long ItemTxFromSKU(string sku)
		{
			return m_purchaseItems.First(x => x.sku == sku).itemTx_id;
		}

		public void SetTabbedStoreCatalogs(string[] catalogNames)
		{
			m_tabbedStoreCatalogNames = catalogNames;
		}

		/// <summary>
		/// The catalogs named by SetTabbedStoreCatalogs, in that order; a name with no catalog is
		/// left out.
		/// </summary>
		public List<PurchaseCatalog> getTabbedStoreCatalogs()
		{
			return m_tabbedStoreCatalogNames
				.Select(name => m_purchaseCatalogs.FirstOrDefault(x => x.name == name))
				.Where(x => x != null)
				.ToList();
		}

		/// <summary>
		/// Puts the item as the server now has it in place of the one with its sku, in the item
		/// list and in its catalog.
		/// </summary>
		public void UpdateCatalogWithPurchaseItemTxDTO(PurchaseItem purchaseItem)
		{
			ReplaceItem(m_purchaseItems, purchaseItem);
			PurchaseCatalog catalog = m_purchaseCatalogs.FirstOrDefault(x => x.name == purchaseItem.catalogName);
			if (catalog != null)
			{
				ReplaceItem(catalog.purchaseItems, purchaseItem);
			}
		}

		/// <summary>
		/// Buys a real-money item through the billing service.
		/// </summary>
		public void Purchase(PurchaseItem purchaseItem)
		{
			ScreenManager.Instance.PushScreen<WaitingScreen>();
			m_billingService.purchase(purchaseItem, purchaseItem.cookie);
		}

		public void onSetupComplete(bool available)
		{
			Initialized = true;
			m_onInitialized(available ? IAPManagerState.SUCCESS : IAPManagerState.SUCCESS_WITH_ERRORS);
		}

		/// <summary>
		/// A paid purchase: its receipt goes to the server, and the platform's transaction is
		/// finished once the server has taken it.
		/// </summary>
		public void onPurchaseSucceeded(string productId, string transactionId, string receipt)
		{
			PurchaseItem purchaseItem = m_purchaseItems.FirstOrDefault(x => x.sku == productId);
			PurchasePriceDTO price = PriceListProvider.GetPrice(productId);
			IapClient.VerifyPurchase(PurchaseClientTypeForThisBuild(), productId, receipt, (float)price.Price, price.Currency, purchaseItem.cookie)
				.WithSuccessHandler(response =>
				{
					foreach (PurchaseResult purchaseResult in response.results)
					{
						bool verified = purchaseResult.result == "SUCCESS";
						if (verified)
						{
							m_billingService.finishTransaction(transactionId);
						}
						else
						{
							m_logger.LogError("The server refused the purchase of {0}: {1}", productId, purchaseResult.result);
						}
						m_onTransaction(new Transaction { item = purchaseItem, result = verified ? Transaction.Result.SUCCESS : Transaction.Result.FAILED, purchaseResult = purchaseResult });
					}
				})
				.WithFailureHandler((failedRequest, reason, description) =>
				{
					m_logger.LogError("The server could not verify the purchase of {0}: {1}", productId, description);
					m_onTransaction(new Transaction { item = purchaseItem, result = Transaction.Result.FAILED });
					return true;
				})
				.Execute();
		}

		public void onPurchaseFailed(string productId)
		{
			m_onTransaction(new Transaction { item = m_purchaseItems.FirstOrDefault(x => x.sku == productId), result = Transaction.Result.FAILED });
		}

		private static void ReplaceItem(List<PurchaseItem> items, PurchaseItem purchaseItem)
		{
			int index = items.FindIndex(x => x.sku == purchaseItem.sku);
			if (index >= 0)
			{
				items[index] = purchaseItem;
			}
			else
			{
				items.Add(purchaseItem);
			}
		}

		private static PurchaseClientType PurchaseClientTypeForThisBuild()
		{
			switch (ClientTypes.ForThisBuild)
			{
				case ClientType.Editor:
					return PurchaseClientType.EDITOR;
				case ClientType.Ios:
					return PurchaseClientType.ITUNES;
				case ClientType.AndroidGoogle:
					return PurchaseClientType.GOOGLE_PLAY;
				case ClientType.AndroidAmazon:
					return PurchaseClientType.AMAZON;
				default:
					return PurchaseClientType.STEAM;
			}
		}
	}
}
