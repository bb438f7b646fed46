/*
 * Runs the inventory screen: a rendered 3D character preview, a store and supply-cache item list,
 * the player's inventory grid and a character attribute panel. OnPush points the model camera at a
 * render texture, subscribes ten event-bus handlers and fills the lists, and OnPop removes the
 * same ten handlers, so the two must stay paired. Buy, sell, upgrade and equip events arrive over
 * the bus, spend currency through the online client, report the change to an action aggregator,
 * and then redraw the grid and attributes. Selecting an item previews its stats by equipping it on
 * a second combat data copy and comparing that copy's ratings with the live character's.
 */
using GARLETOR;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using common.x;
using TalviNia;
using TalviNia.Store;
using TalviNia.Tags;
using Rules;
using Audio;

public class InventoryScreen : RagTagScreen {

	/// <summary>
	/// Read by PopulateStoreItemList: when true, the items are added one by one by the fillGrid
	/// coroutine, which sets it back to false once it finishes. No code in this class sets it to
	/// true.
	/// </summary>
	public static bool openCache = false;
	/// <summary>
	/// Set to true at the end of OnPush and to false in OnPop, so it reflects whether this screen
	/// is currently pushed.
	/// </summary>
	public static bool selected = false; // used for the gamepad
	/// <summary>
	/// Rewards queued outside this class. PresentNewWargear shows them in a claim popup when the
	/// screen is pushed and then clears the list, so each batch is shown once.
	/// </summary>
	public static List<Reward> missionRewards = new List<Reward>(0);
	/// <summary>
	/// Handle name passed to InventoryComponentHandler.GetHandle in OnPush to redraw the inventory
	/// slot.
	/// </summary>
	public const string InventorySlotName = "Inventory";

	public GameObject armorDescriptionPopup;
	public UILabel armorDescriptionLabel;

	[SerializeField]
	private GameObject _storeItemPrefab;
	[SerializeField]
	private GameObject _supplyCachePrefab;
	[SerializeField]
	private GameObject _attributePrefab;
	[SerializeField]
	private int _lowerInventorySequence;

	/// <summary>
	/// None of the name-tagged fields below is assigned anywhere in this class, yet OnPush and the
	/// handlers dereference them, so they must be filled before the screen is pushed.
	/// </summary>
	[RagTagAttribute("Character Model Camera")]
	private Camera _characterModelCamera;
	[RagTagAttribute("Character Model Position")]
	private Transform _characterModelPosition;
	[RagTagAttribute("Character Model Texture")]
	private UITexture _characterModelDisplayTexture;
	[RagTagAttribute("Store Item List Parent")]
	private GameObject _storeItemListParent;
	[RagTagAttribute("InventoryGrid")]
	private InventoryComponentHandler _inventoryGrid;
	
	[RagTagAttribute("BackButton")]
	private GameObject _backButton;
	[RagTagAttribute("BackButtonLg")]
	private GameObject _backButtonLg;
	[RagTagAttribute("Blocking Overlay")]
	private GameObject _blockingOverlay;
	[RagTagAttribute("Cache Count")]
	private GameObject _cacheCount;
	[RagTagAttribute("Clear Supply Cache Button")]
	private GameObject _clearSupplyCacheButton;
	[RagTagAttribute("Cache Status Label")]
	private UILabel _cacheStatusLabel;
	[RagTagAttribute("Cache Count Label")]
	private UILabel _cacheCountLabel;
	[RagTagAttribute("Populate Store Popup List")]
	private PopulateStorePopupList _populateStorePopupList;
	[RagTagAttribute("Character Attributes Grid")]
	private UIGrid _characterAttributesGrid;
	/// <summary>
	/// A second combat data that only previews use. PopulateCharacterAttributes clones the live
	/// character into it, and PreviewWargearAttributes equips items on it to read the resulting
	/// ratings.
	/// </summary>
	[RagTagAttribute("Equipment Comparer")]
	private CombatData _combatDataEquipmentComparer;
	[RagTagAttribute("Health Value")]
	private GameObject _healthValue;
	[RagTagAttribute("Armour Value")]
	private GameObject _armourValue;
	[RagTagAttribute("Armour Desc")]
	private GameObject _armourDesc;
	[RagTagAttribute("Wargear Info")]
	private WargearMaxLevelInfo _wargearInfo;

	[RagTagAttribute("Info Panel")]
	private InfoPanel _infoPanel;
	
	[RagTagAttribute("PlayerBarBackButton")]
	private GameObject _barBackButton;
	
	[RagTagAttribute("Option Button")]
	private GameObject _optionButton;
	
	[RagTagAttribute("Stats Description")]
	private GameObject _statsDescription;	
	
	private carnage.client.CarnageClient _carnageClient;
	/// <summary>
	/// Assigned in OnPush from the session data. Its combat data supplies the current ratings that
	/// previews compare against.
	/// </summary>
	private ComponentAccessor _inventoryPlayer;
	/// <summary>
	/// Set by UpdateCacheButton. It is true when no unopened caches remain, and then the
	/// clear-cache button opens the real-money store instead of asking to clear the cache.
	/// </summary>
	private bool openStore;
	private bool wasArmorPopupActiveLastFrame;
	/// <summary>
	/// True while the "PurchasedSupply" list is shown and false for "Store". It decides whether
	/// emptying the cache list clears the cache to bring up the next one.
	/// </summary>
	private bool categorySelected;
	/// <summary>
	/// Saved by OnBuyInventoryButtonClicked so that the server success handler can call CheckStatus
	/// on the page that asked for the expansion.
	/// </summary>
	private InventoryPageActivator currentInventoryPageActivator;
	/// <summary>
	/// The item that the last preview pushed out of the comparer's slot. It is put back before the
	/// next preview so that previews don't build on one another, and it is reset whenever the
	/// comparer is rebuilt or real gear is equipped.
	/// </summary>
	private WargearInstance wargearInLastSelectedSlot;
	private string buyButtonSFXName = "BuyButton";
	
	private readonly InventoryScreenActionAggregator _aggregator = new InventoryScreenActionAggregator();
	/// <summary>
	/// Maps each rating key to its attribute widget. PopulateCharacterAttributes fills it and
	/// PreviewWargearAttributes reads it, looking up every rating in the character description.
	/// </summary>
	private XDictionary<string, InventoryAttribute> attributeByRating = new XDictionary<string, InventoryAttribute>();
	/// <summary>
	/// CompletePurchase post-increments this for each item it builds locally, so successive
	/// purchases get ids long.MinValue, long.MinValue + 1, and so on.
	/// </summary>
	private long pretendClientInstanceId = long.MinValue; // a huge number such that we don't clash with server generated ids. A hack.

	public override void Awake() {
		base.Awake();
		CharacterManager.GetOrCreateWargearLightingRig();
	}

	/// <summary>
	/// Each frame this re-creates the display render texture when it reports it is no longer
	/// created. It reattaches the texture to the camera only when Create succeeds.
	/// </summary>
	private void Update() {
		if(_characterModelDisplayTexture.mainTexture != null) {
			RenderTexture texture = _characterModelDisplayTexture.mainTexture as RenderTexture;
			if(texture != null && !texture.IsCreated()) {
				if(texture.Create()) {
					_characterModelCamera.targetTexture = texture;
				}
			}
		}
	}

	/// <summary>
	/// Activates the preview character and clears item selection before anything reads them. It
	/// then sets up the render target, subscribes the handlers and fills the panels.
	/// </summary>
	public override void OnPush(){
		base.OnPush();
		Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go.SetActive(true); 
		InventoryItemModule.UnselectAll();
		_carnageClient = CarnageOnlineManager.Instance.Client;
		
		int textureWidth = _characterModelDisplayTexture.width;
		int textureHeight = _characterModelDisplayTexture.height;
		
		_inventoryPlayer = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject;
		
		// The preview's combat level is set to the active character's level, so the ratings shown
		// match that character.
		_inventoryPlayer.combatData.LevelSet(CarnageOnlineManager.Instance.Client.ActiveCharacterLevel);
		_inventoryPlayer.go.transform.position = _characterModelPosition.localPosition;
		// An existing render texture is reused after making sure it is created. Otherwise a
		// temporary one of the UI texture's width and height is allocated and shared by the UI
		// texture and the camera.
		RenderTexture existingTexture = _characterModelDisplayTexture.mainTexture as RenderTexture;
		if(existingTexture != null) {
			bool created = true;
			if(!existingTexture.IsCreated()) {
				created = existingTexture.Create();
			}
			if(created) {
				_characterModelCamera.targetTexture = existingTexture;
			}			
		} else {
			var textureTemp = RenderTexture.GetTemporary(textureWidth, textureHeight, 1, RenderTextureFormat.ARGB32);
			_characterModelDisplayTexture.mainTexture = textureTemp;
			_characterModelCamera.targetTexture = textureTemp;
		}
		
		_barBackButton.SetActive(true);
		_optionButton.SetActive(false);

		// Every listener added here is removed in OnPop. Adding one without removing it there
		// would leave it subscribed after the screen is popped.
		EventBus eventBus = Singleton<EventBus>.Instance;
		eventBus.AddListener<BuyItemEventArgs>(OnBuyItem);
		eventBus.AddListener<SellItemEventArgs>(OnSellItem);
		eventBus.AddListener<MovedWargearEventArgs>(OnWargearMoved);
		eventBus.AddListener<UpgradeWargearEventArgs>(OnUpgradeItem);
		eventBus.AddListener<PopulateInventoryStoreEvent>(OnPopulateStoreItemList);
		eventBus.AddListener<SelectStoreItemEventArgs>(OnStoreItemSelected);
		eventBus.AddListener<SelectItemEventArgs>(OnOwnedItemSelected);
		eventBus.AddListener<SelectEquippedItemEventArgs>(OnEquippedItemSelected);
		
		eventBus.AddListener<SelectInventoryCharacterEventArgs>(OnSelectInventoryCharacter);
		eventBus.AddListener<OnCharacterAttributesChanged>(OnCharacterAttributesChanged);

		// The aggregator is initialized before the claimed reward items are passed to it one at a
		// time below.
		_aggregator.Initialize();
		_infoPanel.Initialize();
		_wargearInfo.Initialize();

		List<online.common.services.itemtx.ItemInstanceDTO> claimedItems = _carnageClient.GetActiveCharacterRewardItemDTOs();
		for (int i = 0, isize = claimedItems.Count; i < isize; i++) {
			_aggregator.OnClaimedItem(claimedItems[i]);
		}

		InventoryComponentHandler inventorySlot = InventoryComponentHandler.GetHandle(InventorySlotName);
		if(inventorySlot != null) {
			inventorySlot.RedrawCurrent();
		}

		bool cachesAreAvailable = _carnageClient.GetActiveCharacterUnopenedSupplyCaches().Any();

		_backButtonLg.SetActive(true);
		_populateStorePopupList.Initialize();
		PopulateCharacterAttributes();
		PresentNewWargear();
		ArmorCalculationLabel.SetCurrentArmorValue(_inventoryPlayer.go);

		CharacterManager.GetOrCreateWargearLightingRig();
		// This goes through the bus to OnPopulateStoreItemList, which was subscribed above, so the
		// list opens on the "Store" category. It must stay after the AddListener calls.
		Singleton<EventBus>.Instance.Send(new PopulateInventoryStoreEvent { category = "Store" });
		selected = true;
	}
	

	/// <summary>
	/// Only the camera target is cleared. The texture stays on the UI texture, so the next OnPush
	/// takes the reuse branch.
	/// </summary>
	public override void OnPop(){
		base.OnPop();
		if(_characterModelDisplayTexture.mainTexture != null) {
			_characterModelCamera.targetTexture = null;
		}
		// This is sent while OnSelectInventoryCharacter is still subscribed; the listeners are
		// removed only further down.
		Singleton<EventBus>.Instance.Send(new SelectInventoryCharacterEventArgs());
		selected = false;
		_aggregator.OnPop();
		_wargearInfo.RemoveListeners();
		_infoPanel.RemoveListeners();
		_statsDescription.SetActive(false);
		
		Singleton<EventBus>.Instance.RemoveListener<BuyItemEventArgs>(OnBuyItem);
		Singleton<EventBus>.Instance.RemoveListener<SellItemEventArgs>(OnSellItem);
		Singleton<EventBus>.Instance.RemoveListener<MovedWargearEventArgs>(OnWargearMoved);
		Singleton<EventBus>.Instance.RemoveListener<UpgradeWargearEventArgs>(OnUpgradeItem);
		Singleton<EventBus>.Instance.RemoveListener<PopulateInventoryStoreEvent>(OnPopulateStoreItemList);
		Singleton<EventBus>.Instance.RemoveListener<SelectStoreItemEventArgs>(OnStoreItemSelected);
		Singleton<EventBus>.Instance.RemoveListener<SelectItemEventArgs>(OnOwnedItemSelected);
		Singleton<EventBus>.Instance.RemoveListener<SelectEquippedItemEventArgs>(OnEquippedItemSelected);
		Singleton<EventBus>.Instance.RemoveListener<SelectInventoryCharacterEventArgs>(OnSelectInventoryCharacter);
		Singleton<EventBus>.Instance.RemoveListener<OnCharacterAttributesChanged>(OnCharacterAttributesChanged);
	}

	/// <summary>
	/// Refreshes the cache button first. On returning from the real-money store with the cache list
	/// open, the current cache empty and unopened caches remaining, it clears the current cache so
	/// the next one is shown.
	/// </summary>
	public override void OnReturn(UIScreen fromScreen) {
		base.OnReturn(fromScreen);
		UpdateCacheButton();

		if(fromScreen.GetType() == typeof(RealMoneyStoreScreen2)) {
			if(_carnageClient.GetActiveCharacterSupplyCacheItems().Count() == 0 && categorySelected && _carnageClient.GetActiveCharacterUnopenedSupplyCaches().Count() != 0) {
				ClearCurrentSupplyCache();
			}
			_populateStorePopupList.Initialize();
		}

		Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go.SetActive(true); 
	}
		
	[RagTagButton("BackButton")]
	[RagTagButton("BackButtonLg")]
	public void OnBackButtonClicked() {
		// With a gamepad connected, Back first closes an open stats description and only a later
		// press pops the screen. The screen is never popped during a transition.
		if(GamepadManager.Instance.isAnyGamepadConnected() && _statsDescription.activeSelf) {
			_statsDescription.SetActive(false);
		} else if(!IsTransitioning) {
			ScreenManager.Instance.PopScreen();
		}
	}
	
	[RagTagButton("Clear Supply Cache Button")]
	public void OnClearSupplyCacheButtonClicked() {
		// openStore is false while unopened caches exist. The "clearCacheConfirm" popup then asks
		// first and clears only on confirm; otherwise the real-money store opens on tab 0 once
		// listeners have been told this screen lost focus.
		if (!openStore) {
			PopupDesc desc = RulesManager.instance.GetByName<PopupDesc>("clearCacheConfirm");
			desc.Execute(null, null, null, null, delegate(PopupInfo info) {
				ClearCurrentSupplyCache();
			});
		}
		else {
			Singleton<EventBus>.Instance.Send<InventoryScreenLoseFocusEventArgs>(new InventoryScreenLoseFocusEventArgs());
			ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(IAPManager.Instance.getTabbedStoreCatalogs(), 0);
		}
	}

	/// <summary>
	/// After the client's cache items are cleared, repopulating "PurchasedSupply" finds an empty
	/// list and so shows the next unopened cache, if there is one.
	/// </summary>
	public void ClearCurrentSupplyCache() {
		_carnageClient.ClearActiveCharacterSupplyCacheItems();
		PopulateStoreItemList("PurchasedSupply");
	}

	/// <summary>
	/// Ignored unless this screen is on top. The expansion cost comes from the current inventory
	/// size and its currency from a tuning string; the confirm callback runs only when the popup's
	/// purchase is confirmed.
	/// </summary>
	public void OnBuyInventoryButtonClicked(InventoryPageActivator currPage) {
		if (ScreenManager.Instance.GetTopScreen().GetType() != typeof(InventoryScreen)) {
			return;
		}

		currentInventoryPageActivator = currPage;

		var expansionPopup = ScreenManager.Instance.PushScreen<InventoryFullPopup>();

		expansionPopup.PurchaseConfirmCallback = delegate() {
			GameConst.Currency desiredCurrency = ReflectionCache.Instance.StringToEnum<GameConst.Currency>(GameTuningData.Get().inventoryTuning.additionalSlotCurrencyType);

			if(_carnageClient.SpendCurrency(desiredCurrency, ItemLogic.GetInventoryExpansionCost(CarnageOnlineManager.Instance.Client.GetActiveCharacterInventorySize()))) {
				// The one-shot success listener is subscribed before the expansion event is sent,
				// so it catches a reply even if that reply arrives during Send.
				Singleton<EventBus>.Instance.AddListener<InventoryScreenServerCallSuccessEvent>(OnHeardBackFromServerExpandedSlots);
				Singleton<EventBus>.Instance.Send<ExpandInventoryEvent>(new ExpandInventoryEvent());
			}
			else {
				Singleton<EventBus>.Instance.Send<InventoryScreenLoseFocusEventArgs>(new InventoryScreenLoseFocusEventArgs());
				ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(IAPManager.Instance.getTabbedStoreCatalogs(), 0);
			}
		};
	}
	
	private void OnSelectInventoryCharacter(object sender, SelectInventoryCharacterEventArgs e) {
		PopulateCharacterAttributes();
	}
	
	private void OnCharacterAttributesChanged(object sender, OnCharacterAttributesChanged e) {
		PopulateCharacterAttributes();
	}

	/// <summary>
	/// Refreshes the page that requested the expansion, then unsubscribes itself so it handles
	/// exactly one server reply.
	/// </summary>
	public void OnHeardBackFromServerExpandedSlots(object sender, InventoryScreenServerCallSuccessEvent args) {
		currentInventoryPageActivator.CheckStatus();
		Singleton<EventBus>.Instance.Send<EmptyInventoryEvent>(new EmptyInventoryEvent());
		Singleton<EventBus>.Instance.RemoveListener<InventoryScreenServerCallSuccessEvent>(OnHeardBackFromServerExpandedSlots);
	}

	public void OnPopulateStoreItemList(object sender, PopulateInventoryStoreEvent args) {
		PopulateStoreItemList(args.category);
	}

	/// <summary>
	/// With unopened caches it shows their count and "OPEN". With none it hides the count and shows
	/// "MORE", which sends the button to the store.
	/// </summary>
	public void UpdateCacheButton() {
		if(_carnageClient.GetActiveCharacterUnopenedSupplyCaches().Count() != 0) {
			_cacheCount.SetActive(true);
			_cacheCountLabel.text = _carnageClient.GetActiveCharacterUnopenedSupplyCaches().Count().ToString();
			_cacheStatusLabel.text = "OPEN";
			openStore = false;
		}
		else {
			_cacheCount.SetActive(false);
			_cacheStatusLabel.text = "MORE";
			openStore = true;
		}
	}

	/// <summary>
	/// Clears the list, picks the item source from the category string and sets the back and clear
	/// buttons for that category. Any category other than "Store" or "PurchasedSupply" throws
	/// InvalidOperationException.
	/// </summary>
	public void PopulateStoreItemList(string source) {
		
		// Destroy is deferred to the end of the frame, so the old children still exist while the
		// new ones are added.
		foreach (Transform child in _storeItemListParent.transform) {
			GameObject.Destroy (child.gameObject);
		}
		
		IEnumerable<StoreItem> items;
		switch (source)
		{
		case "Store":
				items = _carnageClient.GetActiveCharacterStoreItems();
				_backButton.SetActive(false);
				_backButtonLg.SetActive(true);
				_clearSupplyCacheButton.SetActive(false);
				categorySelected = false;
			break;
		case "PurchasedSupply":
				items = _carnageClient.GetActiveCharacterSupplyCacheItems();
				_backButton.SetActive(true);
			_backButtonLg.SetActive(false);
				_clearSupplyCacheButton.SetActive(true);
				categorySelected = true;
				UpdateCacheButton();
			// When the cache holds no items, the first unopened cache is shown as a module
			// instead. Its wargear is looked up from the item definition id, its type from the
			// wargear name, and its colour from the rarity; opening it calls SupplyCacheOpened.
			if(items.ToArray().Length == 0) {
				online.common.services.itemtx.ItemInstanceDTO[] cachesToOpen = _carnageClient.GetActiveCharacterUnopenedSupplyCaches().ToArray();
				if (cachesToOpen.Length > 0)
				{
					AudioManager.Instance.PlaySFX("aud_ui_chestEntry_v1");
					online.common.services.itemtx.ItemInstanceDTO cache = _carnageClient.GetActiveCharacterUnopenedSupplyCaches().First();
					Wargear cacheWargear = RulesManager.Instance().GetByID<Wargear>(carnage.common.services.players.CarnTxUtil.GetWargearId(cache.itemDef_id));
					carnage.common.services.players.CarnTxUtil.SupplyCacheType cacheType = carnage.common.services.players.CarnTxUtil.GetSupplyCacheFromWargearName(cacheWargear.name);
					GameObject cacheModule = NGUITools.AddChild(_storeItemListParent, _supplyCachePrefab);
					SupplyCacheModule supplyCacheModule = cacheModule.GetComponent<SupplyCacheModule>();
					supplyCacheModule.blockingOverlay = _blockingOverlay;
					supplyCacheModule.backButton = _backButton.GetComponent<UIKeyBinding>();
					if (supplyCacheModule != null) {
						var supplyCache = new SupplyCache(cacheType, _carnageClient.ActiveCharacterLevel, cacheWargear);
						supplyCacheModule.VisualSupplyCacheDetails(supplyCache, SupplyCacheOpened, GameManager.Instance.SessionData.rarityColors.GetNameColor(cacheWargear.rarity));
					}
				}
			}
			break;
		default:
			throw new System.InvalidOperationException();
		}
		
		// The grid is enabled so that Reposition lays the new children out.
		_storeItemListParent.GetComponent<UIGrid>().enabled = true;
		
		// The list fills at once, or one item at a time through fillGrid while a cache is being
		// opened.
		if(!openCache) {
			foreach(StoreItem item in items) {
				
				GameObject storeItemModule = NGUITools.AddChild(_storeItemListParent, _storeItemPrefab);
				storeItemModule.GetComponent<StoreRewardItemModule>().Setup(item);
				
				_storeItemListParent.GetComponent<UIGrid>().Reposition();
				AudioManager.Instance.PlaySFX("aud_ui_item1_v1");
			}		
			
			_storeItemListParent.GetComponent<UIGrid>().Reposition();
		}
		else {
			StartCoroutine(fillGrid(items));
		}
	}
	
	/// <summary>
	/// Adds one item every 0.5 seconds. For three items they appear at 0, 0.5 and 1.0 seconds, and
	/// the cleanup runs at 1.5 seconds: openCache is reset, the overlay is hidden, and the back key
	/// and gamepad are enabled again.
	/// </summary>
	private IEnumerator fillGrid(IEnumerable<StoreItem> storeItems) {
		foreach(StoreItem storeItem in storeItems) {
			GameObject storeItemModule = NGUITools.AddChild(_storeItemListParent, _storeItemPrefab);
			storeItemModule.GetComponent<StoreRewardItemModule>().Setup(storeItem);
			_storeItemListParent.GetComponent<UIGrid>().Reposition();
			AudioManager.Instance.PlaySFX("aud_ui_item1_v1");
			
			yield return new WaitForSeconds(0.5f);
		}
		
		openCache = false;
		_blockingOverlay.SetActive(false);
		_backButton.GetComponent<UIKeyBinding>().enabled = true;
		if(GamepadManager.Instance != null) {
			GamepadManager.Instance.EnableGamepad();
		}
	}

	/// <summary>
	/// Ignored unless this screen is on top. The sender must be the StoreRewardItemModule that was
	/// clicked, since it is cast to one and later removed.
	/// </summary>
	private void OnBuyItem(object sender, BuyItemEventArgs e) {

		if (ScreenManager.Instance.GetTopScreen().GetType() != typeof(InventoryScreen)) {
			return;
		}

		var storeItem = e.StoreItem;
		
		var itemModule = (StoreRewardItemModule)sender;

		long newInventorySequence = _carnageClient.GetNextSequenceForActiveCharacter();
		// A next sequence at or above the inventory size means no free slot. For example, a size
		// of 20 and a next sequence of 20 shows the full-inventory popup and stops there.
		if(_carnageClient.GetActiveCharacterInventorySize() <= newInventorySequence) {
			// This *should* never happen because the high seq check happens earlier - but who knows.
            GenericPopupThree popupScreen = BentoSocialUI.PopupOneButtonWithTitle();
            popupScreen.Fill("your_inventory_is_full_id", "please_expand_your_inventory_slots_id", true, "BS_Ok");

            return;
		}
		
		// A free item skips SpendCurrency through short-circuit evaluation. Otherwise a
		// Hard-currency price is offered in a cannot-afford popup; if that spend also fails the
		// real-money store opens, and if it succeeds the purchase is recorded at the alternate
		// price.
		if(storeItem.Price.Amount == 0 || _carnageClient.SpendCurrency(storeItem.Price.Currency, storeItem.Price.Amount)) {
			CompletePurchase(itemModule, e.StoreItem);
		}
		else {
			var alternatePrice = ItemLogic.GenerateItemPrice(storeItem.ItemLevel, storeItem.Wargear, GameConst.Currency.Hard);

			DisplayPurchasePopup(alternatePrice, delegate(PopupInfo x) {
				if(!_carnageClient.SpendCurrency(GameConst.Currency.Hard, alternatePrice.Amount)) {
					Singleton<EventBus>.Instance.Send<InventoryScreenLoseFocusEventArgs>(new InventoryScreenLoseFocusEventArgs());
					ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(IAPManager.Instance.getTabbedStoreCatalogs(), 0);
				} else {
					CompletePurchase(itemModule, storeItem, alternatePrice);
				}
			});
		}
	}
	/// <summary>
	/// The augmentors are read up front, and the removal and loot steps run only when the
	/// aggregator invokes the delegate it is given.
	/// </summary>
	private void OnSellItem(object sender, SellItemEventArgs e) {
		online.common.services.itemtx.ItemInstanceDTO item = e.ItemInstance;
		long seed = item.id;	// "What could be better than a random number seeded by its own ID."  Exactly because that have guaranteed uniqueness. You know what fits that the best..  :)
		var augmentors = item.GetAugmentors();

		_aggregator.OnSoldItem(item, delegate {
			_carnageClient.RemoveItemFromInventory(item);
			_inventoryGrid.TurnOffChild(item);
			_inventoryGrid.RedrawCurrent();

			Wargear w = item.GetWargear();
			if(w.lootOnDestruction != null) {
				var claimPopup = ScreenManager.Instance.PushScreen<ClaimPopup>();
				// Seeding from the item id means that selling the same item always generates the
				// same destruction loot. Each non-null augmentor is then appended as an extra
				// reward.
				var rewards = Reward.Generate(w.lootOnDestruction, item.level, _inventoryPlayer.go, new GARLETOR.GARLETORRandom((int) seed));
				for(int i = 0, imax = augmentors.Length; i < imax; i++) {
					var aug = augmentors[i];
					if(aug != null) {
						rewards.Add(new Reward(RewardType.AUGMENTOR, aug.desc.id, aug.level));
					}
				}
				claimPopup.SetupPopup(string.Empty, rewards, false);
			}
		});
	}
	/// <summary>
	/// A move into the inventory slot returns early. Any other move equips the item on both the
	/// live player and the comparer so they stay in sync, previews it, rebuilds the model, raises
	/// the rules event "inventoryEquipped_" plus the slot, and animates that slot.
	/// </summary>
	private void OnWargearMoved(object sender, MovedWargearEventArgs e) {
		var itemInstanceDTO = e.EquippedItem;
		Wargear w = itemInstanceDTO.GetWargear();
		int maxLevel = itemInstanceDTO.GetMetaData().maxLvl;
		int level = itemInstanceDTO.level;
		
		// Check for inventory move
		if(e.EquippedSlotId == CarnageOnlineManager.Instance.Client.ActiveCharacterInventorySlotId) {
			return;
		}
		
		AudioManager.Instance.PlaySFX("aud_ui_itemEquip_v1");
					
		_inventoryPlayer.wargearManager.EquipWargear(w.name, level, maxLevel, itemInstanceDTO.GetAugmentors());
		_combatDataEquipmentComparer.wargearManager.EquipWargear(w.name, level, maxLevel, itemInstanceDTO.GetAugmentors());
		// Clearing this before the preview stops the preview from putting a stale displaced item
		// back over the gear that was just equipped.
		wargearInLastSelectedSlot = null;

		PreviewWargearAttributes(w.name, level, maxLevel, itemInstanceDTO.GetAugmentors());

		_inventoryPlayer.characterManager.BuildCombinedModel();
		var go = _inventoryPlayer.go;
		var mixin = RulesManager.Instance().callbacks.GetRulesMixin(go);
		mixin.OnEvent("inventoryEquipped_"+e.Slot, go, go);
		InventorySlotModule itemModule = InventoryComponentHandler.GetHandle(e.Slot).GetComponentInChildren<InventorySlotModule>();
		
		itemModule.StartEquipAnimation();
		Singleton<OnboardingManager>.Instance.RunGearEquippedEvent();
	}

	/// <summary>
	/// Ignored unless this screen is on top. If the direct spend fails, a premium price built from
	/// the current and max level is offered instead.
	/// </summary>
	private void OnUpgradeItem(object sender, UpgradeWargearEventArgs e) {

		if (ScreenManager.Instance.GetTopScreen().GetType() != typeof(InventoryScreen)) {
			return;
		}

		if(_carnageClient.SpendCurrency(e.Price.Currency, e.Price.Amount)) {
			CompleteUpgrade(e.ItemInstance, e.Price, e.UpgradeType);
		}
		else{
			var wargear = e.ItemInstance.GetWargear();
			int wargearLevel = e.ItemInstance.level;
			int maxLevel = e.ItemInstance.GetMetaData().maxLvl;


			var alternatePrice = ItemLogic.GenerateUpgradePremiumPrice(wargearLevel, maxLevel,wargear);

			// At max level the price is relabelled as Social currency, and below it as Soft. The
			// amount stays the same.
			if (wargearLevel == maxLevel) {
				alternatePrice = new GameConst.Price(GameConst.Currency.Social, alternatePrice.Amount);
			} else {
				alternatePrice = new GameConst.Price(GameConst.Currency.Soft, alternatePrice.Amount);
			}

			DisplayPurchasePopup(alternatePrice, delegate(PopupInfo x) {
				if(!_carnageClient.SpendCurrency(GameConst.Currency.Hard, alternatePrice.Amount)) {
					Singleton<EventBus>.Instance.Send<InventoryScreenLoseFocusEventArgs>(new InventoryScreenLoseFocusEventArgs());
					ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(IAPManager.Instance.getTabbedStoreCatalogs(), 0);
				} else {
					// The upgrade is recorded with a Hard-currency price of the same amount that
					// was just spent.
					CompleteUpgrade(e.ItemInstance, new GameConst.Price(GameConst.Currency.Hard, alternatePrice.Amount), e.UpgradeType);
				}
			});
		}
	}

	/// <summary>
	/// In both branches the instance is changed locally before the aggregator is told. Only the
	/// Level path re-equips and rebuilds the attributes; the player bar refreshes with animation
	/// either way.
	/// </summary>
	private void CompleteUpgrade(online.common.services.itemtx.ItemInstanceDTO itemInstance, GameConst.Price price, carnage.common.services.carnitemtx.UpgradeType upgradeType) {

		// Level raises the level and re-equips the item so stats refresh. Any other type raises
		// only the max level.
		if(upgradeType == carnage.common.services.carnitemtx.UpgradeType.Level) {
			itemInstance.level++;
			_aggregator.OnUpgradedWargear(itemInstance, price, upgradeType);
			_inventoryPlayer.wargearManager.EquipWargear(itemInstance.GetWargear().name, itemInstance.level, itemInstance.GetMaxLevel(), itemInstance.GetAugmentors());
			PopulateCharacterAttributes();
		} else {
			itemInstance.IncrementMaxLevel(1);
			_aggregator.OnUpgradedMaxLevelItem(itemInstance, price, upgradeType);
		}
		
		Singleton<EventBus>.Instance.Send<RefreshPlayerBarEventArgs>(new RefreshPlayerBarEventArgs{AnimateChange = true});
	}
	
	/// <summary>
	/// The title substitutes "$" with the currency name: Social or FreeSocial use the
	/// "currencyBloodOre" text and every other currency uses "currencySilver". The amount goes to
	/// the popup as text, and onSuccess runs when OK is pressed.
	/// </summary>
	private static void DisplayPurchasePopup(GameConst.Price price, PopupDesc.OnPopupOkClickDelegate onSuccess) {

		string descKey = LocManager.Instance.GetLocString("cannotAffordDesc");
		
		string currencyString = "currencySilver";
		if(price.Currency == GameConst.Currency.Social || price.Currency == GameConst.Currency.FreeSocial) {
			currencyString = "currencyBloodOre";
		}
		string replacementText = LocManager.Instance.GetLocString(currencyString);
		string titleKey = LocManager.Instance.GetSubstitutedLocString("cannotAffordTitle", new string[1] { "$" }, new object[1] { replacementText }, true);
		
		PopupDesc desc = RulesManager.instance.GetByName<PopupDesc>("cannotAfford");
		desc.Execute(titleKey, descKey, price.Amount.ToString(), null, onSuccess);
	}

	/// <summary>
	/// Checks for a free slot again and returns false with no side effects when there is none.
	/// Otherwise it builds the item at the next sequence in the inventory slot with a locally made
	/// id, and records it at the alternate price if one was given or else at the store price.
	/// </summary>
	bool CompletePurchase(StoreRewardItemModule sender, StoreItem storeItem, GameConst.Price? alternatePrice = null) {

		long newSequence = _carnageClient.GetNextSequenceForActiveCharacter();
		if(_carnageClient.GetActiveCharacterInventorySize() <= newSequence) {
			return false;
		}
		
		long inventorySlotId = _carnageClient.ActiveCharacterInventorySlotId;
		online.common.services.itemtx.ItemInstanceDTO itemDTO = storeItem.ToItemInstance(inventorySlotId, newSequence, pretendClientInstanceId++);

		_aggregator.OnPurchasedItem(itemDTO, storeItem, alternatePrice.HasValue ? alternatePrice.Value : storeItem.Price);
		_carnageClient.AddItemToInventory(itemDTO);
		_inventoryGrid.RedrawCurrent();
		
		sender.Remove();
		// This counts after the module has been removed. Buying the last cache item while the
		// cache list is shown clears the cache so the next one appears.
		if(_carnageClient.GetActiveCharacterSupplyCacheItems().Count() == 0 && categorySelected) {
			ClearCurrentSupplyCache();
		}
		
		if(CodexManager.Instance != null) {
			CodexManager.Instance.UnlockCodex(storeItem.Wargear.archetype);
		}

		// Sending this makes OnSelectInventoryCharacter rebuild the attribute panel and reset the
		// comparer.
		Singleton<EventBus>.Instance.Send<SelectInventoryCharacterEventArgs>(new SelectInventoryCharacterEventArgs());
		Singleton<EventBus>.Instance.Send<RefreshPlayerBarEventArgs>(new RefreshPlayerBarEventArgs{AnimateChange = true});

		// Buy gear sound event
		SFXTrigger buySound = RulesManager.Instance().GetByName<SFXTrigger>(buyButtonSFXName);
		AudioManager.Instance.QueueSFX(buySound);

		return true;
	}

	
	/// <summary>
	/// The three tabs redraw inventory pages 0, 1 and 2.
	/// </summary>
	[RagTagButton("Tab_I")]
	public void OnTab1Click() {
		UpdateInventoryTab(0);
	}
	
	[RagTagButton("Tab_II")]
	public void OnTab2Click() {
		UpdateInventoryTab(1);
	}
	
	[RagTagButton("Tab_III")]
	public void OnTab3Click() {
		UpdateInventoryTab(2);
	}
	
	private void UpdateInventoryTab(int page) {		
		_inventoryGrid.Redraw(page);		
	}

	/// <summary>
	/// Does nothing when no rewards are queued. Otherwise it unlocks the codex entry for each
	/// wargear reward, makes sure this object is active, shows every reward in one claim popup and
	/// empties the queue.
	/// </summary>
	private void PresentNewWargear() {
		int numMissionRewards = missionRewards.Count;
		if(numMissionRewards == 0) {
			return;
		}

		if(CodexManager.Instance != null) {
			foreach(var reward in missionRewards) {
				if(reward.type == RewardType.WARGEAR) {
					var wargear = RulesManager.Instance().GetByID<Wargear>(reward.id);
					CodexManager.Instance.UnlockCodex(wargear.archetype);
				}
			}
		}

		gameObject.SetActive(true);
		
		ClaimPopup claimPopup = ScreenManager.Instance.PushScreen<ClaimPopup>();
		claimPopup.SetupPopup(string.Empty, missionRewards, false);
		missionRewards.Clear();
	}
	
	/// <summary>
	/// DestroyImmediate removes each child at once, so childCount shrinks during the loop, which is
	/// why the loop counts down from the last index.
	/// </summary>
	public void SupplyCacheOpened() {
		
		for (int i = _storeItemListParent.transform.childCount - 1; i >= 0; i--) {
			GameObject.DestroyImmediate(_storeItemListParent.transform.GetChild (i).gameObject);
		}
	}
	
	/// <summary>
	/// Old rows are destroyed immediately so that Reposition and the new rows don't see them. Row 0
	/// feeds the health label and row 1 feeds both armour labels; a missing rating is logged and
	/// shown as 0, and each value is truncated to an int.
	/// </summary>
	private void PopulateCharacterAttributes() {
		Rules.Object characterDescription = _carnageClient.GetActiveCharacterRulesDescription();
		
		var childList = _characterAttributesGrid.GetChildList();
		for(int i = 0, isize = childList.Count; i < isize; i++) {
			GameObject.DestroyImmediate(childList[i].gameObject);
		}
		
		var ratings = _inventoryPlayer.combatData.GetRatings();

		for (int i = 0, isize = characterDescription.attributeDataList.Count; i < isize; i++)
		{
			var currAttrib = characterDescription.attributeDataList[i];

			var newAttrib = NGUITools.AddChild(_characterAttributesGrid.gameObject, _attributePrefab).GetComponent<InventoryAttribute>();
			newAttrib._icon.spriteName = currAttrib.icon.path;
			float ratingValue = 0f;
			if (!ratings.TryGetValue(currAttrib.rating, out ratingValue))
			{
				GARLETORDebug.LogError("Tried to get a rating that doesn't exist on a " + _carnageClient.ActiveCharacterName + ", rating was: " + currAttrib.rating);
			}

			if(i == 0) {
				_healthValue.GetComponent<CopyLabel>().otherLabel = newAttrib._value;
			}
			if(i == 1) {
				_armourValue.GetComponent<CopyLabel>().otherLabel = newAttrib._value;
				_armourDesc.GetComponent<CopyLabel>().otherLabel = newAttrib._value;
			}

            newAttrib._value.text = RulesManager.Instance().callbacks.GetDisplayNumber((int)ratingValue);
			attributeByRating.Add(currAttrib.rating, newAttrib);
		}
		
		_characterAttributesGrid.Reposition();
		
		// The comparer restarts as a copy of the live gear and the displaced item is forgotten, so
		// the next preview starts from what is actually equipped.
		_combatDataEquipmentComparer.Clone(_inventoryPlayer.combatData);
		wargearInLastSelectedSlot = null;
	}

	private void OnStoreItemSelected(object sender, SelectStoreItemEventArgs args) {
		PreviewWargearAttributes(args.StoreItem.Wargear.name, args.StoreItem.ItemLevel, args.StoreItem.MaxLevel, args.StoreItem.Augmentors);
	}

	private void OnOwnedItemSelected(object sender, SelectItemEventArgs args) {
		PreviewWargearAttributes(args.ItemInstance.GetWargear().name, args.ItemInstance.level, args.ItemInstance.GetMaxLevel(), args.ItemInstance.GetAugmentors());
	}

	private void OnEquippedItemSelected(object sender, SelectEquippedItemEventArgs args) {
		PreviewWargearAttributes(args.ItemInstance.GetWargear().name, args.ItemInstance.level, args.ItemInstance.GetMaxLevel(), args.ItemInstance.GetAugmentors());
	}
	
	/// <summary>
	/// Puts back any item displaced by the last preview, then remembers the occupant of the new
	/// item's first slot if it has a different name. It equips the item on the comparer and
	/// compares ratings: a live 120 against a preview 135 calls UpdateValue(135, 120), and a
	/// missing rating counts as 0.
	/// </summary>
	private void PreviewWargearAttributes(string wargearName, int level, int maxLevel, AugmentorInstance[] augmentors) 
	{						
		if(wargearInLastSelectedSlot != null) {
			_combatDataEquipmentComparer.wargearManager.EquipmentModule.Equip(wargearInLastSelectedSlot);
			wargearInLastSelectedSlot = null;
		}
		
		Wargear itemWargear = RulesManager.Instance().GetByName<Wargear>(wargearName);
		WargearInstance existing =  _combatDataEquipmentComparer.wargearManager.EquipmentModule.slotLookup[itemWargear.slots.First().slot].FirstOrDefault();
		
		if(existing != null && existing.desc.name != wargearName) {
			wargearInLastSelectedSlot = existing;
		}
		
		WargearInstance newWargear = _combatDataEquipmentComparer.wargearManager.EquipmentModule.Equip(wargearName, level, maxLevel, augmentors);
		
		var oldRatings = _inventoryPlayer.combatData.GetRatings();
		var previewRatings = _combatDataEquipmentComparer.GetRatings();
		var characterDescription = _carnageClient.GetActiveCharacterRulesDescription();
		

		for (int i = 0, ie = characterDescription.attributeDataList.Count; i < ie; i++) {

			var rating = characterDescription.attributeDataList[i].rating;

			float oldValue = 0f;
			float newValue = 0f;

			oldRatings.TryGetValue(rating, out oldValue);
			previewRatings.TryGetValue(rating, out newValue);
			
			attributeByRating[rating].UpdateValue(newValue, oldValue);
		}

        ArmorCalculationLabel.SetCurrentArmorValue(_combatDataEquipmentComparer.gameObject);
	}

	/// <summary>
	/// Toggles the popup by whether it is active in the hierarchy. If armorDescriptionPopup is
	/// null, the flag keeps its last value.
	/// </summary>
	public void OpenArmorDescription(GameObject sender) {

		if(armorDescriptionPopup != null) {
			wasArmorPopupActiveLastFrame = armorDescriptionPopup.activeInHierarchy;
		}

		if(wasArmorPopupActiveLastFrame) {
			armorDescriptionPopup.SetActive(false);
		} else {
			armorDescriptionPopup.SetActive(true);
			int level = CarnageOnlineManager.Instance.Client.ActiveCharacterLevel;
			float currExp = CarnageOnlineManager.Instance.Client.ActiveCharacterExp;
			int totalExpForLevel = 0;
			// p is capped at 0.8, so $VALUE, which is 100 × p truncated to an int, never exceeds
			// 80.
			float p = Mathf.Min(totalExpForLevel / (50f * level + totalExpForLevel), .8f);

			string newArmorDescription = LocManager.Instance.GetLocString("armorPopupDescription");
			newArmorDescription = newArmorDescription.Replace("$VALUE", ((int) (100 * p)).ToString());
			newArmorDescription = newArmorDescription.Replace("$LEVEL", level.ToString());
			armorDescriptionLabel.text = newArmorDescription;
		}

	}
}
