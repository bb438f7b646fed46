/*
 * Drives one store or reward item tile. Setup fills the name, price, currency icon, rarity colours
 * and effects from a StoreItem, and the buttons send buy and select events on the EventBus. Every
 * live instance sits in a static list from Awake to OnDestroy, so UnselectAll can clear selection
 * across tiles before one is selected. Remove consumes the item through the online client,
 * destroys the tile and asks the parent grid to re-lay its children.
 */
using System.Collections.Generic;
using UnityEngine;
using Rules;
using TalviNia;
using TalviNia.Tags;
using carnage.common.services.players;


[RequireComponent(typeof(RagTagAssembler))]
public class StoreRewardItemModule : MonoBehaviour
{
    #region Static Interface

    /// <summary>
    /// Static, so it holds tiles from every open panel; entries leave only through OnDestroy.
    /// </summary>
    static List<StoreRewardItemModule> activeModules = new List<StoreRewardItemModule>();

    #endregion
    #region Interface

    public StoreItem StoreItem { get; private set; }

    #endregion

    public StoreRewardItemModule()
    {
        StoreItem = null;
    }

    #region UI Elements

    [RagTag("buy_button")]
    UIButton buyButton;
	
    [RagTag("item_button")]
    UIButton itemButton;

    [RagTag("item_icon")]
    UISprite itemIcon;
	
    [RagTag("item_name_label")]
    UILabel itemNameLabel;
    
    [RagTag("buy_value")]
    UILabel buyValueLabel;

    [RagTag("rarity_frame")]
    UISprite rarityFrame;
	
    [RagTag("selected")]
    GameObject selected;
	
    [RagTag("buy_label")]
    UILabel buyLabel;

    [RagTag("buy_currency_icon")]
    GameObject buyCurrencyIcon;

    [RagTag("buy_pvpCurrency_icon")]
    GameObject buyPvpCurrencyIcon;


    [RagTag("buy_premium_icon")]
    GameObject buyPremiumIcon;
    
    [RagTag("icon_background")]
    UISprite iconBackground;

    [RagTag("icon_frame")]
    UISprite iconFrame;

    [RagTag("new_item_vfx")]
    GameObject newItemVfx;

    [RagTag("free_item_vfx")]
    GameObject freeItemVfx;

    #endregion

    #region Unity Callbacks

    void Awake()
    {
        activeModules.Add(this);
    }

    void OnDestroy()
    {
        activeModules.Remove(this);
    }

    #endregion

    public static void UnselectAll()
    {
        foreach (StoreRewardItemModule module in activeModules)
        {
            module.Select(false);
        }
    }

    public void Remove()
    {
        // The grid is looked up before the destroy call because it is found through this object's
        // parents; repositionNow makes the grid re-lay the remaining tiles.
        var grid = GetComponentInParent<UIGrid>();
        CarnageOnlineManager.Instance.Client.ConsumeStoreItem(StoreItem);
        NGUITools.Destroy(gameObject);
        grid.repositionNow = true;
    }

    public void Setup( StoreItem newStoreItem)
    {
        StoreItem = newStoreItem;

        // Renames the GameObject to the item name; the name label below reads this same name.
        name = StoreItem.ItemName;

        // Social shows the PvP icon, Hard shows the premium icon, FreeSoft shows none, and any
        // other currency shows the regular currency icon.
        switch (newStoreItem.Price.Currency)
        {
            case GameConst.Currency.Social:
                buyCurrencyIcon.SetActive(false);
                buyPremiumIcon.SetActive(false);
                buyPvpCurrencyIcon.SetActive(true);
                break;

            case GameConst.Currency.Hard:
                buyCurrencyIcon.SetActive(false);
                buyPremiumIcon.SetActive(true);
                buyPvpCurrencyIcon.SetActive(false);
                break;

            case GameConst.Currency.FreeSoft:
                buyCurrencyIcon.SetActive(false);
                buyPremiumIcon.SetActive(false);
                buyPvpCurrencyIcon.SetActive(false);
                break;

            default:
                buyCurrencyIcon.SetActive(true);
                buyPremiumIcon.SetActive(false);
                buyPvpCurrencyIcon.SetActive(false);
                break;
        }

        buyValueLabel.text = newStoreItem.Price.Amount.ToString();
        buyValueLabel.gameObject.SetActive( true );
        
		// Item definition IDs are converted to wargear IDs before lookup; the item's rarity then
		// drives the name, background and frame colours.
		var item = RulesManager.instance.GetByID<Wargear>( CarnTxUtil.ItemDefIdToWargearId(newStoreItem.ItemDefId), true );

        Color rarity = RarityFrameColors.Instance.GetNameColor(item.rarity);
		
        itemNameLabel.text = name;
        itemNameLabel.color = rarity;
		
		
        WargearIconHelper.SetIcon(itemIcon, item.icon);
		
		iconBackground.color = rarity;
		rarityFrame.color = rarity;

        // A price text of "0" counts as free. SetVFXOn hides the price and the new-item effect and
        // shows the free effect, but the following SetActive(true) turns the new-item effect back
        // on in every case.
        SetVFXOn( buyValueLabel.text == "0" );
        newItemVfx.SetActive( true );
		
		// Sort out the highlight frame
		WargearIconHelper.SetFrameBorder( iconFrame, item.rarity );
	}

    [RagTagButton("buy_button")]
	public void OnBuyButtonClick()
	{
        Singleton<EventBus>.Instance.Send(this, new BuyItemEventArgs(StoreItem));
	}


    [RagTagButton("item_button")]
	public void OnItemButtonClick()
    {
		// Clearing store and inventory selections first leaves this tile as the only one selected
		// before the select event and onboarding hook run.
		UnselectAll();
        InventoryItemModule.UnselectAll();
		Select( true );
        Singleton<EventBus>.Instance.Send( this, new SelectStoreItemEventArgs( StoreItem ) );
		
		Singleton<OnboardingManager>.Instance.RunPurchaseableGearSelectedEvent();
	}
	
	/// <summary>
	/// A selected tile swaps its item button for the buy button and shows the selection highlight.
	/// </summary>
	public void Select(bool isSelected)
	{
		itemButton.gameObject.SetActive(!isSelected);
		buyButton.gameObject.SetActive(isSelected);
		selected.gameObject.SetActive(isSelected);
	}
	
	/// <summary>
	/// Like Select, but also hides the buy label, price and currency icon for reward tiles.
	/// </summary>
	public void SetRewardButtonActive(bool isActive)
	{
		selected.gameObject.SetActive(isActive);
		buyButton.gameObject.SetActive(isActive);
		itemButton.gameObject.SetActive(!isActive);
		buyLabel.gameObject.SetActive(false);
		buyValueLabel.gameObject.SetActive(false);
		buyCurrencyIcon.SetActive(false);
    }

    public void SetVFXOn(bool isFree)
    {
        buyValueLabel.gameObject.SetActive(!isFree);
        newItemVfx.SetActive(!isFree);
        freeItemVfx.SetActive(isFree);
    }
}
