/// <summary>
/// The parts of the purchase screen that SetElementStatus shows.
/// </summary>
public partial class PurchaseScreenContext
{
    private enum Elements
    {
        CategoryPanel,
        AvailableItemsPanel,
        PurchaseScreenDescription,
        LoadingIndicator,
        PlayerCurrencyBar
    }
}
