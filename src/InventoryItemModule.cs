/*
 * Item icon inside a slot. A static list of live instances lets any code clear all selections.
 * Clicking selects this item, clears store selections and sends a select or select-equipped event
 * depending on equipped. The current slot is set by Setup and ChangeSlot and read during
 * drag-drop.
 */
using System.Collections.Generic;
using carnage.common.services.players;
using TalviNia;
using TalviNia.Tags;
using Rules;
using UnityEngine;

[RequireComponent(typeof(InventoryDragDropItem))]
[RequireComponent(typeof(InventoryItemIcon))]
[RequireComponent(typeof(RagTagAssembler))]
public class InventoryItemModule : MonoBehaviour
{
    [RagTag("selected")] private GameObject selected;

    private InventoryDragDropItem _dragDrop;
    private InventoryItemIcon _itemIcon;

    /// <summary>
    /// Set by the slot module from its handler: items in non-draggable slots count as equipped.
    /// </summary>
    public bool equipped;
    private InventorySlotModule currentSlot;

    protected void Awake() 
    {
        // Registered here and removed in OnDestroy, so UnselectAll only reaches live modules.
        activeModules.Add(this);
        _dragDrop = GetComponent<InventoryDragDropItem>();
        _itemIcon = GetComponent<InventoryItemIcon>();
    }

    private void OnDestroy()
    {
        // Clears every selection, not just this one, before leaving the list.
        UnselectAll();
        activeModules.Remove(this);
    }

    protected void OnClick()
    {
     
        UnselectAll();
        Select(true);

        //De-select hero store items
        StoreRewardItemModule.UnselectAll();

        if (!equipped)
        {
            EventBus.Instance.Send(new SelectItemEventArgs(Item));
        }
        else
        {
            EventBus.Instance.Send(new SelectEquippedItemEventArgs(Item));
        }
    }

    public online.common.services.itemtx.ItemInstanceDTO Item { get; private set; }
    public TalviNia.InventoryComponentHandler Parent { get; private set; }

    /// <summary>
    /// Must run before a click, since the click sends Item and would otherwise send null.
    /// </summary>
    public void Setup(online.common.services.itemtx.ItemInstanceDTO item, InventorySlotModule slot)
    {
        Item = item;
        currentSlot = slot;

        _itemIcon.Setup(item.GetWargear());
    }

    public void ChangeSlot(InventorySlotModule slot)
    {
        currentSlot = slot;
    }

    public InventorySlotModule GetCurrentSlot()
    {
        return currentSlot;
    }

    public void EnableDragging(bool enable)
    {
        _dragDrop.enabled = enable;
    }

    /// <summary>
    /// Shared by all instances.
    /// </summary>
    private static List<InventoryItemModule> activeModules = new List<InventoryItemModule>();
    public static void UnselectAll()
    {
        foreach (var module in activeModules)
        {
            module.Select(false);
        }
    }

    public void Select(bool isSelected)
    {
        selected.gameObject.SetActive(isSelected);
    }
}
