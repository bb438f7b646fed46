/*
 * A Popup subclass that declares no members of its own.
 */
using TalviNia;

public class InventorySlotPurchasePopup : Popup
{
}
