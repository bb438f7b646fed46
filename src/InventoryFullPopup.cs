/// <summary>
/// Offers to buy more inventory slots; confirming closes it and runs PurchaseConfirmCallback,
/// which the opener sets.
/// </summary>
public class InventoryFullPopup : UIScreen
{
    public System.Action PurchaseConfirmCallback;

    public void PurchaseButtonClicked()
    {
        PopMe();
        if (PurchaseConfirmCallback != null)
        {
            PurchaseConfirmCallback();
        }
    }
}
