/*
 * A slot that holds one item object, which it creates from the prefab on the first Initialize and
 * reuses afterwards. An empty slot keeps that object inactive, so IsEmpty checks its active state
 * rather than null. Add takes in a dragged item and returns the previous one for swapping. The
 * slot id is derived from the character and slot names; the sequence is set from outside.
 */
using carnage.common.services.players;
using TalviNia;
using TalviNia.Tags;
using Rules;
using UnityEngine;

public class InventorySlotModule : MonoBehaviour 
{
    public GameObject inventoryItemPrefab;
    public Animator animator;

    private InventoryItemModule inventoryItemModule;
    private GameObject inventoryItem;

    private InventoryComponentHandler componentHandler;

    private int sequence;

	/// <summary>
	/// The handler's CanDrag decides both dragging and the equipped flag, so non-draggable slots
	/// are treated as equipment slots.
	/// </summary>
	public void Initialize(InventoryComponentHandler handler, online.common.services.itemtx.ItemInstanceDTO item = null)
    {
        componentHandler = handler;

        if (inventoryItem == null)
        {
            inventoryItem = Instantiate(inventoryItemPrefab);
            inventoryItemModule = inventoryItem.GetComponent<InventoryItemModule>();
            inventoryItemModule.EnableDragging(componentHandler.CanDrag());
            inventoryItemModule.equipped = !componentHandler.CanDrag();

            var dragDrop = inventoryItem.GetComponent<InventoryDragDropItem>();
            var uiDragDrop = GetComponent<UIDragDropContainer>();
            // The new item is parented under this slot's own drag container.
            dragDrop.SetToContainer(uiDragDrop);

            if (item != null)
            {
                inventoryItemModule.Setup(item, this);
                inventoryItem.SetActive(true);
            }
            else
            {
                inventoryItem.SetActive(false);
            }
        }
        else
        {
            inventoryItemModule.EnableDragging(componentHandler.CanDrag());
            inventoryItemModule.equipped = !componentHandler.CanDrag();
            if (item != null)
            {
                inventoryItemModule.Setup(item, this);
                inventoryItem.SetActive(true);
            }
            else
            {
                inventoryItem.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reparents the item, marks it equipped when this slot cannot drag and then sends a
    /// select-equipped event. Returns the module held before, which may be an inactive placeholder.
    /// </summary>
    public InventoryItemModule Add(InventoryItemModule itemModule) 
    {
        var transform = itemModule.transform;
        transform.SetParent(this.transform, false);
        // Tracking the new object keeps IsEmpty in step with what the slot holds.
        inventoryItem = itemModule.gameObject;

        var old = inventoryItemModule;
        itemModule.equipped = !componentHandler.CanDrag();
        if (itemModule.equipped) 
        {
            EventBus.Instance.Send(new SelectEquippedItemEventArgs(itemModule.Item));
        }
        inventoryItemModule = itemModule;
        itemModule.ChangeSlot(this);
        inventoryItemModule.EnableDragging(componentHandler.CanDrag());

        return old;
    }

    public void Clear()
    {
      // Hides the item rather than destroying it, so Initialize can reuse it.
      if(inventoryItem != null)
          inventoryItem.SetActive(false);
    }
    
    /// <summary>
    /// Requires Initialize or Add to have run first, and also reports empty while the slot itself
    /// is inactive.
    /// </summary>
    public bool IsEmpty()
    {
        return !inventoryItem.activeInHierarchy;
    }

    public void SetSequence(int slotSequence)
    {
        sequence = slotSequence;
    }

    public InventoryComponentHandler GetHandler()
    {
        return componentHandler;
    }

    public InventoryItemModule GetItemModule()
    {
        return inventoryItemModule;
    }

    public string GetSlotName()
    {
        return componentHandler.SlotName;
    }

    public long GetItemTxSlotId()
    {
        // Built from the string of active character name, an underscore and the slot name, so the
        // same slot gives a different id for each character.
        return CarnTxUtil.GetDBID(CarnageOnlineManager.Instance.Client.ActiveCharacterName + "_" + componentHandler.SlotName);
    }

    public long GetItemTxSlotSequence()
    {
        // Zero until SetSequence is called.
        return sequence;
    }

    public void StartEquipAnimation()
    {
        animator.SetBool("ItemEquipped", true);
    }

    public void StopEquipAnimation()
    {
        animator.SetBool("ItemEquipped", false);
    }
}
