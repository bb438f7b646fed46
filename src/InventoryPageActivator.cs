/*
 * Drives one inventory tab page: from its position among its siblings it decides whether the page
 * is unlocked, shows a purchase button on locked pages and an empty label on unlocked pages with
 * no items. Awake fills in the cost, currency icon and awarded-slot texts. OnEnable refreshes the
 * state and subscribes to empty-inventory events, and OnDisable removes that subscription.
 */
using UnityEngine;
using TalviNia;

public class InventoryPageActivator : MonoBehaviour
{
	public UIGrid inventoryGrid;
	/// Fully qualified because this class is not defined in a namespace and the compiler
	/// would otherwise not pick the right type.
	public TalviNia.InventoryComponentHandler inventoryComponent;
	public GameObject PurchaseMeButton;
	public GameObject EmptyLabel;
	public UILabel CostLabel;
	public UILabel AwardedSlotsLabel;
	public UISprite CostCurrencyTypeIcon = null;

	public int TabIndex
	{
		get;
		private set;
	}

	public bool IsUnlocked
	{
		get;
		private set;
	}

	public bool IsEmpty
	{
		get
		{
			// A locked page never counts as empty, so its empty label stays hidden while the
			// purchase button shows.
			return (inventoryComponent._itemsCount == 0) && (IsUnlocked);
		}
	}

	public void Awake()
	{
		// Tab order follows sibling order, so the first child page is tab 0; this must be set
		// before RefreshStatus reads it.
		TabIndex = transform.GetSiblingIndex();
		RefreshStatus();

		Rules.GameTuningData gameTuningData = Rules.GameTuningData.Get();

		if (null != CostLabel)
		{
			CostLabel.text = ItemLogic.GetInventoryExpansionCost(CarnageOnlineManager.Instance.Client.GetActiveCharacterInventorySize()).ToString();
		}

		if (CostCurrencyTypeIcon != null && !string.IsNullOrEmpty(gameTuningData.inventoryTuning.additionalSlotCurrencyIcon))
		{
			CostCurrencyTypeIcon.spriteName = gameTuningData.inventoryTuning.additionalSlotCurrencyIcon;
		}

		if (null != AwardedSlotsLabel)
		{
			// replace "$SLOTSIZE" with the actual number
			AwardedSlotsLabel.text = LocManager.Instance.GetLocString("inventory_full_unlock_slots_id").Replace("$SLOTSIZE", gameTuningData.inventoryTuning.inventorySlotsPerPage.ToString());
		}
	}

	public void OnEnable()
	{
		RefreshStatus();

		if (IsEmpty)
		{
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
		}
		else if (!IsUnlocked)
		{
            UICamera.currentScheme = UICamera.ControlScheme.Controller;
            UICamera.selectedObject = PurchaseMeButton;
		}
		else
		{
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
		}
        
		if (null != inventoryGrid)
		{
			inventoryGrid.enabled = true;
		}

        PurchaseMeButton.SetActive( !IsUnlocked );
		EmptyLabel.SetActive(IsEmpty);

        EventBus.Instance.AddListener<EmptyInventoryEvent>(OnEmptyInventory);
	}
	
	public void OnDisable()
	{
        EventBus.Instance.RemoveListener<EmptyInventoryEvent>(OnEmptyInventory);
    }
	
	public void RefreshStatus()
	{
		Rules.GameTuningData gameTuningData = Rules.GameTuningData.Get();
		// A page is unlocked if it is one of the free pages or fits within the owned slots, using
		// integer division: with 60 slots and 20 per page, tabs 0 to 2 are unlocked and tab 3 is
		// not.
		IsUnlocked = ((TabIndex < gameTuningData.inventoryTuning.numberOfFreePages) || ( TabIndex < CarnageOnlineManager.Instance.Client.GetActiveCharacterInventorySize() / gameTuningData.inventoryTuning.inventorySlotsPerPage));
	}
	
    public void CheckStatus()
    {
        RefreshStatus();

        if( IsUnlocked )
        {
            PurchaseMeButton.SetActive(false);
        }
    }

    void OnEmptyInventory( object sender, EmptyInventoryEvent e )
    {
		EmptyLabel.SetActive( IsEmpty );
    }
}
