/*
 * A drop target that first clears item selections and returns the info panel to the character
 * view, then hands back the drag container of the slot named by the caller.
 */
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

public class InventoryContainerRedirector : UIDragDropContainer 
{
    public UIDragDropContainer GetContainer(string slotName) 
    {
        InventoryItemModule.UnselectAll();
        EventBus.Instance.Send(new SelectInventoryCharacterEventArgs());
        return InventoryComponentHandler.GetHandle(slotName).gameObject.GetComponentInChildren<UIDragDropContainer>();
    }
}
