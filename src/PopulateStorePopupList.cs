/*
 * Fills the store's category drop-down and turns a chosen entry into a
 * PopulateInventoryStoreEvent. Initialize must run before OnSelectionChange. It adds the localized
 * Store entry, plus PurchasedSupply when supply caches exist, and records which category key each
 * localized label stands for.
 */
using System.Linq;
using TalviNia;
using UnityEngine;
using carnage.client;
using online.common.services.itemtx;
using common.x;

public class PopulateStorePopupList : MonoBehaviour
{
    public UILabel           currentCategoryLabel;
	public GameObject        newCategoryArrow;
	public UIPopupList       categoryPopupList;
	public GameObject        newThingsInStore;

	string cachedSelection;

	/// <summary>
	/// Maps each localized label shown in the popup back to its category key, which is the form
	/// PopulateInventoryStoreEvent expects.
	/// </summary>
	XDictionary<string,string> categoryByLocName = new XDictionary<string, string>();
	
	public void Initialize()
    {
        // We are not using lucy request dispatcher and are assuming that all calls to get store items have error handling with a popup
        CarnageClient client = CarnageOnlineManager.Instance.Client;

        var storeItems = client.GetActiveCharacterStoreItems().ToArray();
        var supplyCaches = client.GetActiveCharacterSupplyCacheItems().ToArray();

		categoryPopupList.items.Clear();

		string shopItemLabelString = LocManager.Instance.GetLocString("Store");
		// The map is never cleared: running Initialize again sets the same labels anew.
		categoryByLocName.Add( shopItemLabelString, "Store" );
		categoryPopupList.AddItem( shopItemLabelString );

		categoryPopupList.value = shopItemLabelString;
		cachedSelection = shopItemLabelString;
		currentCategoryLabel.text = shopItemLabelString;
		
		// PurchasedSupply is offered when there are supply cache items or unopened caches, and
		// both new-item markers are shown along with it.
		if( supplyCaches.Count() > 0 || client.GetActiveCharacterUnopenedSupplyCaches().ToArray().Length > 0 )
		{
			string unopenedItemLabelString = LocManager.Instance.GetLocString("PurchasedSupply");
			categoryByLocName.Add( unopenedItemLabelString, "PurchasedSupply" );
			categoryPopupList.AddItem( unopenedItemLabelString );
			newCategoryArrow.SetActive( true );
			newThingsInStore.SetActive( true );
		}
		else
		{
			newCategoryArrow.SetActive( false );
			newThingsInStore.SetActive( false );
		}
	}

	public void OnSelectionChange()
	{
		// The new-things marker is hidden on every selection callback, even when the value did not
		// change.
		newThingsInStore.SetActive( false );
		if(cachedSelection != UIPopupList.current.value)
		{
			cachedSelection = UIPopupList.current.value;
			currentCategoryLabel.text = UIPopupList.current.value;
            if (InventoryScreen.selected)
            {
                // The lookup goes through categoryByLocName, so the label must have been added in
                // Initialize.
                EventBus.Instance.Send(new PopulateInventoryStoreEvent()
                {
                    category = categoryByLocName[UIPopupList.current.value]
                });
            }
		}
	}
}
