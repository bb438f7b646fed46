/*
 * Shows one panel that displays either the active character's attributes or the details of a
 * selected item. Initialize subscribes the handlers to the EventBus. Each selection event sets
 * _currentItem and the equipped flag, then calls a Display method. DisplayCommonInfo switches to
 * the item view, fills the labels and buttons, and broadcasts OnDisplayingWargearInfo, which this
 * panel also handles to fill its item attribute grid. Initialize must run before any event
 * arrives, because it sets the accessor, the scroll view and the saved augmentor height that the
 * handlers read. RemoveListeners undoes each subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalviNia;
using TalviNia.Tags;
using Rules;
using UnityEngine;

[RequireComponent(typeof(RagTagAssembler))]
public class InfoPanel : MonoBehaviour 
{
    #region Tag Members
    public UIWidget augmentorInfo;
    [SerializeField] private GameObject _itemAttributePrefab;
    /// <summary>
    /// This field and _clippedPanel share one tag: one receives the GameObject and the other its
    /// UIScrollView.
    /// </summary>
    [RagTag("ClippedPanel_CharacterAttributes")] private GameObject _characterAttributes;
    [RagTag("ClippedPanel_CharacterAttributes")] private UIScrollView _clippedPanel;
    [RagTag("character_attributes_grid")] private UIGrid _characterAttributesGrid;
    [RagTag("ClippedPanel_ItemAttributes")] private GameObject _itemAttributes;
    [RagTag("item_attributes_grid")] private UIGrid _itemAttributesGrid;
    
    [RagTag("character_icon")] private UISprite _characterIcon;
    [RagTag("character_name")] private UILabel _characterName;

    [RagTag("InventoryItem")] private InventoryItemIcon _itemIcon;
    [RagTag("item_current_level")] private UILabel _currentLevelLabel;
    [RagTag("item_max_level")] private UILabel _maxLevelLabel;
    [RagTag("sell")] private GameObject _sellButton;
    [RagTag("upgrade_item_button")] private GameObject _upgradeButton;
    [RagTag("upgrade_label")] private UILabel _upgradeLabel;
    [RagTag("upgrade_cost_label")] private UILabel _upgradeCostLabel;
    [RagTag("upgrade_cost_icon")] private UISprite _upgradeCostIcon;
    [RagTag("sell_value")] private UILabel _sellValue;
    [RagTag("item_name")] private UILabel _itemName;
    [RagTag("item_slotType")] private UILabel _itemSlotType;
    #endregion
    /// <summary>
    /// Set in Initialize and read by DisplayCharacterInfo, so character attributes cannot be shown
    /// before Initialize.
    /// </summary>
    private ComponentAccessor _accessor;
    /// <summary>
    /// Null while the character view or a store item is shown; the sell and upgrade buttons and
    /// OnRefreshPlayerBar all read it.
    /// </summary>
    private online.common.services.itemtx.ItemInstanceDTO _currentItem;
    /// <summary>
    /// Scroll view of the item attribute panel, separate from _clippedPanel, so both must be reset
    /// when the selection changes.
    /// </summary>
    private UIScrollView clippingAttributes;
    /// <summary>
    /// Only meaningful while _currentItem is non-null; it picks DisplayEquippedItemInfo over
    /// DisplayItemInfo on refresh.
    /// </summary>
    private bool equipped;
    /// <summary>
    /// Captured at the end of Initialize and restored whenever the shown item has augments, since
    /// the no-augment case shrinks the widget to 2.
    /// </summary>
    private int augmentorOriginalHeight;

    #region Limit Displaying Attributes

    /// <summary>
    /// Passed to Truncate; each piece of the result becomes its own grid row.
    /// </summary>
    [SerializeField]
    private int _numCharactersPerAttribute = 32;
    #endregion

    #region Initialize
    /// <summary>
    /// _accessor is assigned before DisplayCharacterInfo runs, because that method reads
    /// _accessor.go.
    /// </summary>
    public void Initialize()
    {
        _accessor = GameManager.Instance.SessionData.InventoryPlayerObject;
        clippingAttributes = _itemAttributes.GetComponent<UIScrollView>();

        var name = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
        // Looked up as Wargear here for the name and icon, while DisplayCharacterInfo looks up the
        // same name as Rules.Object.
        var character = RulesManager.instance.GetByName<Wargear>(name);
        
        EventBus.Instance.AddListener<SelectItemEventArgs>(OnSelectItem);
        EventBus.Instance.AddListener<SelectEquippedItemEventArgs>(OnSelectEquippedItem);
        EventBus.Instance.AddListener<SellItemEventArgs>(OnSellItem);
        EventBus.Instance.AddListener<SelectStoreItemEventArgs>(OnSelectStoreItem);
        EventBus.Instance.AddListener<SelectInventoryCharacterEventArgs>(OnSelectInventoryCharacter);
        EventBus.Instance.AddListener<RefreshPlayerBarEventArgs>(OnRefreshPlayerBar);
        // This handler receives the event that DisplayCommonInfo in this same class sends.
        EventBus.Instance.AddListener<OnDisplayingWargearInfo>(DisplayWargearAttributesOnGrid);

        _characterName.text = character.locName.text;
        _characterIcon.spriteName = character.icon.path;

        DisplayCharacterInfo();
        _characterAttributesGrid.repositionNow = true;

        augmentorOriginalHeight = augmentorInfo.height;
    }
    #endregion

    #region Remove Listeners
    /// <summary>
    /// Must remove exactly the delegates added in Initialize, or the EventBus keeps calling this
    /// panel.
    /// </summary>
    public void RemoveListeners()
    {
        EventBus.Instance.RemoveListener<SelectItemEventArgs>(OnSelectItem);
        EventBus.Instance.RemoveListener<SelectEquippedItemEventArgs>(OnSelectEquippedItem);
        EventBus.Instance.RemoveListener<SellItemEventArgs>(OnSellItem);
        EventBus.Instance.RemoveListener<SelectStoreItemEventArgs>(OnSelectStoreItem);
        EventBus.Instance.RemoveListener<SelectInventoryCharacterEventArgs>(OnSelectInventoryCharacter);
        EventBus.Instance.RemoveListener<RefreshPlayerBarEventArgs>(OnRefreshPlayerBar);
        EventBus.Instance.RemoveListener<OnDisplayingWargearInfo>(DisplayWargearAttributesOnGrid);
    }
    #endregion

    #region Event Handlers
    private void OnSelectItem(object sender, SelectItemEventArgs e)
    {
        // Both scroll views are reset so the new content starts at the top.
        clippingAttributes.ResetPosition();
        _clippedPanel.ResetPosition();

        _currentItem = e.ItemInstance;
        equipped = false;
        DisplayItemInfo(e.ItemInstance);
    }

    private void OnSellItem(object sender, SellItemEventArgs e)
    {
        // Clearing the item first makes the refresh below fall back to the character view.
        _currentItem = null;

        // Trigger Event
        EventBus.Instance.Send(new RefreshPlayerBarEventArgs());
    }
    
    private void OnSelectEquippedItem(object sender, SelectEquippedItemEventArgs e)
    {
        clippingAttributes.ResetPosition();
        _clippedPanel.ResetPosition();

        _currentItem = e.ItemInstance;
        equipped = true;
        DisplayEquippedItemInfo(e.ItemInstance);
    }

    /// <summary>
    /// Store items have no owned instance, so _currentItem becomes null and no sell or upgrade
    /// button is shown.
    /// </summary>
    private void OnSelectStoreItem(object sender, SelectStoreItemEventArgs e)
    {
        clippingAttributes.ResetPosition();
        _clippedPanel.ResetPosition();
        _currentItem = null;
        DisplayStoreItemInfo(e.StoreItem);
    }

    private void OnSelectInventoryCharacter(object sender, SelectInventoryCharacterEventArgs e)
    {
        _currentItem = null;
        DisplayCharacterInfo();
        _clippedPanel.ResetPosition();
    }

    /// <summary>
    /// Redraws whatever is currently shown: character view when no item is held, otherwise the
    /// owned or equipped item view chosen by the equipped flag.
    /// </summary>
    private void OnRefreshPlayerBar(object sender, RefreshPlayerBarEventArgs args)
    {
        if (_currentItem == null)
        {
            DisplayCharacterInfo();
        }
        else if (!equipped)
        {
            DisplayItemInfo(_currentItem);
        }
        else
        {
            DisplayEquippedItemInfo(_currentItem);
        }
    }

    #endregion

    #region Main logic
    
    /// <summary>
    /// For an item at level 5 with maxLvl 10, the labels read "5" and " / 10".
    /// </summary>
    private void DisplayItemInfo(online.common.services.itemtx.ItemInstanceDTO item)
    {
        _currentLevelLabel.text = item.level.ToString();
        _maxLevelLabel.text = " / " + item.GetMetaData().maxLvl;

        DisplayCommonInfo(item.CreateWargearInstance(), item, true);
    }

    private void DisplayEquippedItemInfo(online.common.services.itemtx.ItemInstanceDTO item)
    {
        _currentLevelLabel.text = item.level.ToString();
        _maxLevelLabel.text = " / " + item.GetMetaData().maxLvl;

        DisplayCommonInfo(item.CreateWargearInstance(), item, true);
        // Runs after DisplayCommonInfo, which has just shown the sell button; in the other order
        // the button would be re-enabled.
        DisplaySellButton(false);
    }

    private void DisplayStoreItemInfo(StoreItem item)
    {
        _currentLevelLabel.text = item.StartLevel.ToString();
        _maxLevelLabel.text = " / " + item.MaxLevel;

        // Builds a WargearInstance from the store description and level; with no DTO, showButtons
        // is false, because both button methods read _currentItem.
        DisplayCommonInfo(new WargearInstance(item.Wargear, item.ItemLevel), null, false);
    }

    /// <summary>
    /// Shared by all three item views: it sizes and toggles the augmentor widget, swaps the visible
    /// attribute panel, fills the icon, name and type line, and sets the buttons. It then leaves
    /// the attribute grid to the event handlers.
    /// </summary>
    private void DisplayCommonInfo(WargearInstance wargear, online.common.services.itemtx.ItemInstanceDTO item, bool showButtons)
    {
        var containsAugments = wargear.augments.Length > 0;
        augmentorInfo.height = containsAugments ? augmentorOriginalHeight : 2; // Height of 2 when no augments are present
        augmentorInfo.gameObject.SetActive(containsAugments);
        // Marked dirty so the widget's new height is applied.
        augmentorInfo.SetDirty();

        _characterAttributes.SetActive(false);
        _itemAttributes.SetActive(true);

        _itemIcon.Setup(wargear.desc);
        _itemName.color = RarityFrameColors.Instance.GetNameColor(wargear.desc.rarity);
        _itemName.text = LocManager.Instance.GetLocString(wargear.desc.locName.id);
        _itemSlotType.text = wargear.desc.GetRarityLevelText() + " - " + wargear.desc.GetSlotLocString() + " - " + wargear.desc.GetArchetypeLocString();

        // With showButtons true, both methods dereference _currentItem, so callers must set it
        // before calling.
        DisplaySellButton(showButtons);
        DisplayUpgradeButton(showButtons);

        // Every listener receives the same wargear and item, and item is null for store items.
        EventBus.Instance.Send(new OnDisplayingWargearInfo() { wargear = wargear, item = item });
    }

    private void DisplayWargearAttributesOnGrid(object sender, OnDisplayingWargearInfo args)
    {
        AddWargearAttributesToGrid(_itemAttributesGrid, args.wargear);
    }

    /// <summary>
    /// Below max level, the button shows the soft-currency price of the next level with the
    /// "inGame" icon. At max level, it shows the max-level increase price in social currency with
    /// the "pvp" icon. For example, level 7 of 10 takes the first branch, and level 10 of 10 takes
    /// the second.
    /// </summary>
    private void DisplayUpgradeButton(bool displayed)
    {
        _upgradeButton.SetActive(displayed);

        if (!displayed) return;

        int maxLevel = _currentItem.GetMetaData().maxLvl;
        bool normalLevel = _currentItem.level != maxLevel;
        var upgradeType = normalLevel ? GameConst.Currency.Soft : GameConst.Currency.Social;

        if (normalLevel)
        {
            int totalItemCost = ItemLogic.GenerateItemUpgradePrice(_currentItem.level, upgradeType, _currentItem.GetWargear());
            _upgradeLabel.text = LocManager.Instance.GetLocString("upgrade_id");
            _upgradeCostLabel.text = RulesManager.Instance().callbacks.GetDisplayNumber(totalItemCost);
        }
        else
        {
            int totalItemCost = ItemLogic.GenerateUpgradeMaxItemLevelPrice(_currentItem.level, maxLevel).Amount;
            _upgradeLabel.text = LocManager.Instance.GetLocString("maxPowerIncrease");
            _upgradeCostLabel.text = RulesManager.Instance().callbacks.GetDisplayNumber(totalItemCost);
        }

        _upgradeCostIcon.spriteName = "ui_shared_currencyIcon_" + (normalLevel ? "inGame" : "pvp");
    }

    private void DisplaySellButton(bool displayed)
    {
        _sellButton.SetActive(displayed);

        if (!displayed) return;

        // The sell price uses the currency type stored in the item's metadata, not a fixed
        // currency.
        GameConst.Currency sellCurrencyType = _currentItem.GetMetaData().currencyType;
        _sellValue.text = ItemLogic.GenerateItemSellPrice(_currentItem.level, sellCurrencyType, _currentItem.GetWargear()).ToString();
    }

    /// <summary>
    /// The upgrade button is not touched here, only the sell button.
    /// </summary>
    private void DisplayCharacterInfo()
    {
        _characterAttributes.SetActive(true);
        _itemAttributes.SetActive(false);

        _sellButton.SetActive(false);
        var name = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
        var character = RulesManager.instance.GetByName<Rules.Object>(name);
        AddAttributesToGrid(_characterAttributesGrid, character.GetRulesLocDescriptions(_accessor.go));
    }
    #endregion

    /// <summary>
    /// Clears the grid, then adds one row per truncated piece of each string. The first piece of a
    /// string gets a bullet and the rest are indented three spaces, so a string cut into two pieces
    /// gives "• first" and "   second".
    /// </summary>
    public void AddAttributesToGrid(UIGrid grid, IEnumerable<string> attributes)
    {
        grid.ClearGrid();

        // Select is lazy; truncation happens while the foreach below runs.
        var processedAttributes = attributes.Select(x => Utilities.StringParseHelper.Truncate(x, _numCharactersPerAttribute));

        foreach (var finalAttributeString in processedAttributes)
        {
            for (int i = 0; i < finalAttributeString.Count; i++)
            {
                var prefix = i == 0 ? "• " : "   ";
                GameObject attributePrefab = NGUITools.AddChild(grid.gameObject, _itemAttributePrefab);
                attributePrefab.GetComponent<ItemAttributeModule>().SetAttribute(prefix + finalAttributeString[i]);
            }
        }
        // Repositioned once, after all rows are added.
        grid.Reposition();
    }

    /// <summary>
    /// Same row layout as AddAttributesToGrid, except that an attribute with an icon path has its
    /// first row drawn with its icon and no bullet.
    /// </summary>
    public void AddWargearAttributesToGrid(UIGrid grid, WargearInstance wargear)
    {
        grid.ClearGrid();

        // Reads the same InventoryPlayerObject that Initialize stores in _accessor.
        var attributes = wargear.GetAttributeDisplay(GameManager.Instance.SessionData.InventoryPlayerObject.go);
         
        foreach (var attribute in attributes)
        {
            var processedAttribute = Utilities.StringParseHelper.Truncate(attribute.description, _numCharactersPerAttribute);
           
            for (int i = 0, length = processedAttribute.Count; i < length; i++)
            {
                GameObject attributePrefab = NGUITools.AddChild(grid.gameObject, _itemAttributePrefab);
                if (i == 0)
                {
                    if (!string.IsNullOrEmpty(attribute.icon.path))
                    {
                        attributePrefab.GetComponent<ItemAttributeModule>().SetAttribute(processedAttribute[i], attribute);
                    }else {                   
                        attributePrefab.GetComponent<ItemAttributeModule>().SetAttribute("• " + processedAttribute[i]);
                    }
                }
                else
                {
                    attributePrefab.GetComponent<ItemAttributeModule>().SetAttribute("   " + processedAttribute[i]);
                }
            }
        }

        grid.Reposition();
    }
    
    #region Button Events
    /// <summary>
    /// Opens the sell confirmation only when it is not already the top screen, so repeated clicks
    /// do not stack popups.
    /// </summary>
    [RagTagButton("sell")]
    public void OnSellButtonClicked()
    {
        var item = _currentItem;
        if (ScreenManager.Instance.GetTopScreen().GetType() != typeof(SellConfirmationPopup))
        {
            ScreenManager.Instance.PushScreen<SellConfirmationPopup>().Initialize(item);
        }
    }

    /// <summary>
    /// Recomputes the price at click time with the same ItemLogic functions that
    /// DisplayUpgradeButton uses. A level below maxLvl sends a Level upgrade in soft currency;
    /// otherwise it sends a MaxLevel upgrade.
    /// </summary>
    [RagTagButton("upgrade_item_button")]
    public void OnUpgradeButtonClicked()
    {
        var metaData = _currentItem.GetMetaData();
        var wargear = _currentItem.GetWargear();
        
        if (_currentItem.level < metaData.maxLvl)
        {
            int upgradePrice = ItemLogic.GenerateItemUpgradePrice(_currentItem.level, GameConst.Currency.Soft, wargear);
            //Typical level upgrade
            GameConst.Price price = new GameConst.Price(GameConst.Currency.Soft, upgradePrice);
            EventBus.Instance.Send(new UpgradeWargearEventArgs(_currentItem, price, carnage.common.services.carnitemtx.UpgradeType.Level));
        }
        else
        {
            // Max level upgrade
            GameConst.Price price = ItemLogic.GenerateUpgradeMaxItemLevelPrice(_currentItem.level, metaData.maxLvl);
            EventBus.Instance.Send(new UpgradeWargearEventArgs(_currentItem, price, carnage.common.services.carnitemtx.UpgradeType.MaxLevel));
        }
    }
    #endregion
}
