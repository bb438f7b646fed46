/*
 * Drives the store purchase screen. Start makes sure the session's inventory player model exists,
 * then builds and positions it. It points a portrait camera at a render texture shown in the UI,
 * fits the item panel to the screen's aspect ratio, and registers for tile, buy and back-button
 * events and for scene transitions. Escape, the Back Button and the player bar's back event all
 * end in ReturnToScreenCallback, which stores the current level progress as the last viewed gear
 * tier and returns to the previous scene. The data helpers pick the next free supply cache slot
 * and map item-transaction IDs to IAP items.
 */
using TalviNia;
using TalviNia.Store;
using TalviNia.Tags;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class PurchaseScreenContext : RagTagScreen, TransitionListener
{
	public static PurchaseScreenContext Instance = null;

	public UIScrollView CategoryPanel;
	public UIGrid CategoryGrid;
	public GameObject CategoryPrefab;

	public UIScrollView AvailableItemsPanel;
	public UIGrid AvailableItemsGrid;
	public GameObject AvailableItemPrefab;

	public UILabel PurchaseScreenDescription;
	public GameObject LoadingIndicator;

	public string[] categoryLocIds;


	// Cached camera for the player profile
	public Camera m_guiCamera;
	public PlayerBarModule PlayerCurrencyBar;
	private Rules.Object characterRulesObj;
	private bool m_ScreenExit = false;

	private ComponentAccessor m_InventoryPlayer;
	public GameObject m_playerModelPosition;
	public Camera m_playerPortraitCamera;
	public GameObject m_characterPortrait;
	public BoxCollider ItemsPanelCollider;
	/// <summary>
	/// Null until GetPurchaseItem first runs while an IAPManager exists; from then on it holds the
	/// lookup for the rest of the screen's life.
	/// </summary>
	private Dictionary<long, PurchaseItem> m_purchaseItemByItemTxId;

	private void Awake()
	{
		Instance = this;
	}

	public void Start()
	{
		m_guiCamera = ((Component)ScreenManager.Instance.MainUICamera).GetComponent<Camera>();

		if (LoadingIndicator)
		{
			LoadingIndicator.SetActive(false);
		}

		PlayerData playerData = GameManager.Instance.SavedData.PersistentPlayerData;

		m_InventoryPlayer = GameManager.Instance.SessionData.InventoryPlayerObject;

		// A missing object or a destroyed GameObject makes the session reinitialize; the object
		// read again afterwards is used with no second check.
		if (m_InventoryPlayer == null || m_InventoryPlayer.go == null)
		{
			GameManager.Instance.SessionData.Initialize();
			m_InventoryPlayer = GameManager.Instance.SessionData.InventoryPlayerObject;
		}

		m_InventoryPlayer.characterManager.BuildCombinedModel();

		PositionInventoryPlayer();

		m_InventoryPlayer.go.GetComponent<AnimationController>().ForceInput("LandingPage", true);

		if (m_characterPortrait != null)
		{
			UITexture tex = m_characterPortrait.GetComponent<UITexture>();
			if (tex != null)
			{
				// One texture, sized to the UITexture, is both what the UI shows and what the
				// portrait camera renders into; OnDestroy releases it.
				RenderTexture rTex = new RenderTexture(tex.width, tex.height, 1);
				tex.mainTexture = rTex;

				m_playerPortraitCamera.targetTexture = rTex;

				CharacterManager.GetOrCreateWargearLightingRig();
			}
		}

		SetClippedGridSize(m_guiCamera.aspect);
		EventBus.Instance.SetListener<OnStoreItemTileClick>(HandleStoreItemTileClicked);
		EventBus.Instance.SetListener<OnStoreItemBuyClick>(HandleStoreItemBuyClicked);
		EventBus.Instance.SetListener<OnPlayerBarBackButtonClicked>(HandlePlayerBarBackButtonClicked);
		TransitionManager.Instance.Register(this);
	}

	// The portrait's render texture was made in Start and goes with the screen.
	void OnDestroy()
	{
		UITexture tex = m_characterPortrait != null ? m_characterPortrait.GetComponent<UITexture>() : null;
		if (tex != null && tex.mainTexture is RenderTexture)
		{
			Destroy(tex.mainTexture);
		}
	}

	private void PositionInventoryPlayer()
	{
		m_InventoryPlayer.go.transform.position = m_playerModelPosition.transform.position;
		m_InventoryPlayer.go.SetActive(true);
	}

	public void Update()
	{
		// Escape only counts when no level is loading and this is the only screen, so a popup
		// pushed on top keeps Escape from leaving.
		if (Input.GetKeyDown(KeyCode.Escape) && !Application.isLoadingLevel &&
			ScreenManager.Instance.ScreenCount() == 1)
		{
			ReturnToScreenCallback();
		}
	}

	public void LateUpdate()
	{
			
	}

	private void SetElementStatus(Elements[] elementsToShow)
	{
	}

	private void OnSelectedPurchaseable()
	{
	}

	private void OnInvokedPurchaseable()
	{
		if (m_ScreenExit)
		{
			return;
		}
	}

	public void StorePurchaseCallback( Transaction transaction )
	{

		if (LoadingIndicator != null)
		{
			LoadingIndicator.SetActive(false);
		}
			
	}

	public void SetContextCurrentItem( int item, InventoryComponentHandler ich )
	{

	}

	[RagTagButton("Back Button")]
	public void ReturnToScreenCallback()
	{
		GameManager.Instance.SavedData.PersistentPlayerData.lastViewedGearTier = GameManager.Instance.SavedData.LevelProgress();
		GameManager.Instance.TransitionToPreviousScene();
	}

	/// <summary>
	/// A ratio above 1.7, such as 16:9 at 1.78, gets the wide clip of 1850 and a collider 1.3 wide;
	/// 4:3 at 1.33 gets 1500 and 1.05. Each collider's center is half its size, so its left and top
	/// edges stay at the origin.
	/// </summary>
	private void SetClippedGridSize(float aspectRatio)
	{
		// The clip is set on the UIPanel of the grid's parent; if there is none, only the collider
		// is resized.
		UIPanel panelBG = AvailableItemsGrid.transform.parent.gameObject.GetComponent<UIPanel>();
		if (panelBG != null)
		{
			if (aspectRatio > 1.7f)
			{
				panelBG.clipRange = new Vector4(935f,-402.4f,1850f,844f);
			}
			else
			{
				panelBG.clipRange = new Vector4(775f, -402.4f, 1500f, 844f);
			}
		}

		if ( ItemsPanelCollider != null )
		{
			if (aspectRatio > 1.7f)
			{
				ItemsPanelCollider.size = new Vector3(1.3f,1f,0f);
				ItemsPanelCollider.center = new Vector3(0.65f, -0.5f, -0.25f);
			}
			else
			{
				ItemsPanelCollider.size = new Vector3(1.05f,1f,0f);
				ItemsPanelCollider.center = new Vector3(0.525f, -0.5f, -0.25f);
			}
		}
	}


	private void PurchaseResultsPopup(string title, string description, string extrainfo, string icon)
	{
		// Uses the purchase_results popup ID with an OK/Cancel button set and the given icon, then
		// pushes the PurchaseResultsPopup screen and hands it the info.
		PopupInfo popInfo = new PopupInfo("purchase_results", title, description, extrainfo, 100, 100, false, false, true, -1, -1, string.Empty, "loc_id", PopupInfo.ButtonsEnabled.OK_CANCEL, icon, null, null,null,null, -1);
		Popup popup = ScreenManager.Instance.PushScreen("PurchaseResultsPopup") as Popup;
		popup.SetPopupInfo(popInfo);
	}

	private void HandleStoreItemTileClicked(object sender, OnStoreItemTileClick args)
	{
	}

	private void HandleStoreItemBuyClicked(object sender, OnStoreItemBuyClick args)
	{
	}

	private void HandlePlayerBarBackButtonClicked(object sender, OnPlayerBarBackButtonClicked args)
	{
		ReturnToScreenCallback();
	}

	#region DataHelpers

	/// <summary>
	/// The slot ID is a Jenkins96 hash of the active character's name plus "_SupplyCache", so each
	/// character has its own cache. The result carries the lowest sequence number that holds no
	/// item.
	/// </summary>
	private online.common.services.itemtx.SlotTx GetFirstFreeSupplyCacheSlot()
	{
		online.common.services.itemtx.SlotTx cacheSlot = new online.common.services.itemtx.SlotTx()
		{
			SlotId = (long) Rules.Jenkins96.GetHash(CarnageOnlineManager.Instance.Client.ActiveCharacterName + "_SupplyCache")
		};

		List<online.common.services.itemtx.ItemInstanceDTO> slotItems = CarnageOnlineManager.Instance.Client.ItemTxClient.GetItemInstancesFromSlotNo(cacheSlot.SlotId.Value);
		Dictionary<long, online.common.services.itemtx.ItemInstanceDTO> itemByIndex = new Dictionary<long, online.common.services.itemtx.ItemInstanceDTO>();
		foreach (online.common.services.itemtx.ItemInstanceDTO item in slotItems)
		{
			itemByIndex[item.itemSlotSequence] = item;
		}

		// Counts up from zero to the first unused sequence: items at 0, 1 and 3 give 2, and an
		// empty slot gives 0.
		int freespot = 0;
		while (true)
		{
			if (!itemByIndex.ContainsKey(freespot)) break;
			freespot++;
		}

		cacheSlot.SlotSequence = freespot;

		return cacheSlot;
	}

	private PurchaseItem GetPurchaseItem(int itemTxId)
	{
	    PurchaseItem purchaseItem = null;

        // Without an IAPManager this logs an error and returns null without building the map, so a
        // later call tries again.
        if (IAPManager.Exists)
        {
            if (m_purchaseItemByItemTxId == null)
            {
                m_purchaseItemByItemTxId = new Dictionary<long, PurchaseItem>();

                // The map is a snapshot of the items IAPManager holds at the first call, keyed by
                // the item-transaction ID of each SKU.
                List<PurchaseItem> items = IAPManager.Instance.GetAllItems();
                foreach (PurchaseItem item in items)
                {
                    m_purchaseItemByItemTxId.Add(IAPManager.Instance.ItemTxFromSKU(item.sku), item);
                }
            }

            m_purchaseItemByItemTxId.TryGetValue(itemTxId, out purchaseItem);
        }
        else
        {
            GARLETORDebug.LogError("IAPManager doesn't exist!");
        }

        return purchaseItem;
	}
	#endregion // DataHelpers


	#region TransitionListener interface
	/// <summary>
	/// All three transition steps return NoOp, so this screen adds no asynchronous work to a scene
	/// change.
	/// </summary>
	public TransitionManager.AsyncLoadOp OnUnloadScene(TransitionManager.TransitionParams transition)
	{
		return TransitionManager.AsyncLoadOp.NoOp;
	}
	public TransitionManager.AsyncLoadOp OnLoadSceneAssets(TransitionManager.TransitionParams transition)
	{
		return TransitionManager.AsyncLoadOp.NoOp;
	}
	public TransitionManager.AsyncLoadOp OnLoadingSceneComplete(TransitionManager.TransitionParams transition)
	{
		return TransitionManager.AsyncLoadOp.NoOp;
	}
	#endregion
}
