using online.common.services.itemtx;

/// <summary>
/// Asks the player to confirm the sale of an item; confirming closes it and sends the sale on
/// (SellItemEventArgs).
/// </summary>
public class SellConfirmationPopup : UIScreen
{
    ItemInstanceDTO m_item;

    public void Initialize(ItemInstanceDTO item)
    {
        m_item = item;
    }

    public void SellButtonClicked()
    {
        PopMe();
        Singleton<EventBus>.Instance.Send(new SellItemEventArgs(m_item));
    }
}
