/*
 * Drag behaviour for inventory items. On release it re-enables input, then either snaps the item
 * back to its last container or moves it into the drop target. Moving swaps with any occupant,
 * updates the slot ids and sequences, and announces the move with MovedWargearEventArgs.
 * SetToContainer reparents the item and records the container used for snapping back.
 */
using System;
using TalviNia;
using Rules;
using UnityEngine;

public class InventoryDragDropItem : UIDragDropItem
{
    #region Private Members
    UIDragDropContainer currentContainer;
    #endregion

    #region Initialization
    protected override void OnDragDropRelease(GameObject surface)
    {
        mTouchID = Int32.MinValue;

        // Re-enables whichever input exists, in order of button, collider and 2D collider, so the
        // item can be clicked again.
        if (mButton != null) mButton.isEnabled = true;
        else if (mCollider != null) mCollider.enabled = true;
        else if (mCollider2D != null) mCollider2D.enabled = true;


        UIDragDropContainer targetContainer = NGUITools.FindInParents<UIDragDropContainer>(surface);

        if (targetContainer == null)
        {
            // Dropped outside any container: returns to the container last set through
            // SetToContainer.
            SetToContainer(currentContainer);
        }
        else
        {
            SendToTargetContainer(targetContainer);
        }
    }

    public void SendToTargetContainer(UIDragDropContainer targetContainer)
    {
        InventoryItemModule itemModule = GetComponent<InventoryItemModule>();
        InventorySlotModule currentSlot = itemModule.GetCurrentSlot();

        InventoryContainerRedirector redirector = targetContainer as InventoryContainerRedirector;

        // A redirector is swapped for the container of the item's first slot type.
        if (redirector != null)
        {
            var wargear = itemModule.Item.GetWargear();
            targetContainer = redirector.GetContainer(wargear.slots[0].slot);
        }

        InventorySlotModule targetSlot = targetContainer.GetComponent<InventorySlotModule>();

        // If the target has no slot module or its handler refuses the item, the item goes to the
        // slot named by its first slot type instead.
        if (targetSlot == null || !targetSlot.GetHandler().CanAccept(itemModule))
        {
            targetContainer = (InventoryComponentHandler.GetHandle(itemModule.Item.GetWargear().slots[0].slot)).gameObject.GetComponentInChildren<UIDragDropContainer>();
            targetSlot = targetContainer.GetComponent<InventorySlotModule>();
        }

        long newSlot = targetSlot.GetItemTxSlotId();
        long sequence = targetSlot.GetItemTxSlotSequence();

        // The move is announced with the new slot id and sequence before they are written to the
        // item.
        EventBus.Instance.Send(new MovedWargearEventArgs(targetSlot.GetSlotName(), itemModule.Item, newSlot, sequence));

        itemModule.Item.itemSlot_id = newSlot;
        itemModule.Item.itemSlotSequence = sequence;

        // Occupancy is read before Add, because Add replaces the slot's contents.
        bool targetOccupied = !targetSlot.IsEmpty();

        SetToContainer(targetContainer);
        InventoryItemModule displacedItemModule = targetSlot.Add(itemModule);

        // Swap: the displaced item takes the dragged item's old slot id and sequence and moves
        // into the original container.
        if (targetOccupied)
        {
            long oldSlot = currentSlot.GetItemTxSlotId();
            long oldSequence = currentSlot.GetItemTxSlotSequence();

            displacedItemModule.Item.itemSlot_id = oldSlot;
            displacedItemModule.Item.itemSlotSequence = oldSequence;

            UIDragDropContainer originalContainer = currentSlot.GetComponent<UIDragDropContainer>();
            var displacedItemDrag = displacedItemModule.GetComponent<InventoryDragDropItem>();
            displacedItemDrag.SetToContainer(originalContainer);
            currentSlot.Add(displacedItemModule);
        }
        else
        {
            // An empty target still holds an inactive item object, and that object is moved into
            // the original slot, which leaves that slot empty.
            currentSlot.Add(displacedItemModule);
        }
    }

    public void SetToContainer(UIDragDropContainer container)
    {
        if (mTrans == null) mTrans = transform;

        // Parenting with worldPositionStays false, together with the resets below, puts the item
        // at the container's origin at unit scale.
        mTrans.SetParent(container.transform, false);
        currentContainer = container;
        mParent = container.transform;

        mTrans.localPosition = Vector3.zero;
        mTrans.localScale = Vector3.one;
        mTrans.localRotation = new Quaternion(0, 0, 0, 0);
    }
    #endregion
}
