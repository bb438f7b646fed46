/*
 * Manages controller focus on the inventory screen as store items and supply caches change. Start
 * caches the screen navigation's selectOnPushBackups and selectFirstChildOf arrays and subscribes
 * to store events, and OnDestroy unsubscribes. While a supply cache is opening the two arrays are
 * cleared, and once it has opened they are restored from the cached values. Each handler does
 * nothing unless a gamepad is connected and the inventory screen is on top.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using online.common.services.itemtx;

public class InventoryScreenSelectionHelper : MonoBehaviour
{
    #region Unity Hooks

    private UIScreenKeyNavigation m_inventoryNavigation;
    private UIKeyNavigation[]     m_selectOnPushBackupsCached;
    private GameObject[]          m_selectFirstChildOfCached;

    private void Start()
    {
        // Requires a UIScreenKeyNavigation on the same GameObject. The arrays are cached once
        // here, and these are the values restored later.
        m_inventoryNavigation       = GetComponent<UIScreenKeyNavigation>();
        m_selectOnPushBackupsCached = m_inventoryNavigation.selectOnPushBackups;
        m_selectFirstChildOfCached  = m_inventoryNavigation.selectFirstChildOf;

        EventBus.Instance.AddListener<InventoryItemAddedEventArgs>(HandleStoreItemPurchased);
        EventBus.Instance.AddListener<OnSupplyCacheAddedToStore>(HandleSupplyCacheAddedToStore);
        EventBus.Instance.AddListener<OpenSupplyCacheEventArgs>(HandleSupplyCacheOpened);
        EventBus.Instance.AddListener<OnSupplyCacheOpening>(HandleSupplyCacheOpening);
        EventBus.Instance.AddListener<SellItemEventArgs>(HandleInventoryItemSold); 
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
        EventBus.Instance.RemoveListener<InventoryItemAddedEventArgs>(HandleStoreItemPurchased);
        EventBus.Instance.RemoveListener<OnSupplyCacheAddedToStore>(HandleSupplyCacheAddedToStore);
        EventBus.Instance.RemoveListener<OpenSupplyCacheEventArgs>(HandleSupplyCacheOpened);
        EventBus.Instance.RemoveListener<OnSupplyCacheOpening>(HandleSupplyCacheOpening);
        EventBus.Instance.RemoveListener<SellItemEventArgs>(HandleInventoryItemSold);
    }

    #endregion // Unity Hooks

    #region Event Handlers

	private void HandleStoreItemPurchased(object sender, InventoryItemAddedEventArgs args)
	{
		if(GamepadManager.Instance.PadCount() == 0)
		{
			return;
		}

		if(ScreenManager.Instance.GetTopScreen().GetType() != typeof(InventoryScreen))
		{
			return;
		}

		// The new item is selected only when the purchase emptied the store and no unopened supply
		// cache remains.
		if( args.NumItemsLeftInStore == 0 && CarnageOnlineManager.Instance.Client.GetActiveCharacterUnopenedSupplyCaches().Count() == 0 )
		{
			StartCoroutine( DelayedSelectObject( args.NewItemInInventory ) );
		}
	}

    // Note: This is disabled for now. After equipping the item, your current selection is preferred to anything else.
	private void HandleInventoryItemEquipped(object sender, MovedWargearEventArgs args)
	{
		if( GamepadManager.Instance.PadCount() == 0 )
		{
			return;
		}
	}

	private void HandleSupplyCacheAddedToStore(object sender, OnSupplyCacheAddedToStore args)
	{
		if(GamepadManager.Instance.PadCount() == 0)
		{
			return;
		}

		if(ScreenManager.Instance.GetTopScreen().GetType() != typeof(InventoryScreen))
		{
			return;
		}
	}

	private void HandleSupplyCacheOpened(object sender, OpenSupplyCacheEventArgs args)
    {
        if( GamepadManager.Instance.PadCount() == 0 )
        {
            return;
        }

        if( ScreenManager.Instance.GetTopScreen().GetType() != typeof(InventoryScreen) )
        {
			return;
        }

		// Restores the values cached in Start, undoing the clearing done in
		// HandleSupplyCacheOpening.
		m_inventoryNavigation.selectOnPushBackups = m_selectOnPushBackupsCached;
		m_inventoryNavigation.selectFirstChildOf = m_selectFirstChildOfCached;
    }

    private void HandleSupplyCacheOpening(object sender, OnSupplyCacheOpening args)
    {
        if( GamepadManager.Instance.PadCount() == 0 )
        {
            return;
        }

        if( ScreenManager.Instance.GetTopScreen().GetType() != typeof(InventoryScreen) )
        {
			return;
        }

		// Both arrays stay null until HandleSupplyCacheOpened puts the cached ones back.
		m_inventoryNavigation.selectOnPushBackups = null;
		m_inventoryNavigation.selectFirstChildOf = null;
    }

	private void HandleInventoryItemSold(object sender, SellItemEventArgs args)
    {
        if( GamepadManager.Instance.PadCount() == 0 )
        {
            return;
        }

        if( ScreenManager.Instance.GetTopScreen().GetType() != typeof(InventoryScreen) )
        {
			return;
        }
    }

	/// <summary>
	/// GetComponentsInChildren includes the parent itself, so the parent is skipped and the first
	/// other match in hierarchy order is selected. Nothing happens when there is no other match.
	/// </summary>
	private void SelectFirstUKVChildOf( GameObject parent )
	{
		UIKeyNavigation[] ukvs = parent.GetComponentsInChildren<UIKeyNavigation>();

		foreach( UIKeyNavigation ukv in ukvs )
		{
			if( ukv.gameObject != parent )
			{
				StartCoroutine( DelayedSelectObject( ukv.gameObject ) );
				return;
			}
		}
	}

	/// <summary>
	/// If obj is already selected it is deselected and then selected again one frame later under
	/// the controller scheme, so it is set as a new selection rather than assigned to itself.
	/// </summary>
	private IEnumerator DelayedSelectObject( GameObject obj )
	{
		if( UICamera.selectedObject == obj )
		{
			UICamera.selectedObject = null;
		}

		yield return null;

		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		UICamera.selectedObject = obj;
    }
    #endregion // Event Handlers
}
