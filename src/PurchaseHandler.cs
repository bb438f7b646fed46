using TalviNia.Store;

/// <summary>
/// The game's part in a real-money purchase that has ended: what the server's verdict grants goes
/// into the item cache, and the waiting screen the purchase put up comes down.
/// </summary>
public static class PurchaseHandler
{
    public static void HandlePurchase(Transaction transaction)
    {
        if (transaction.result == Transaction.Result.SUCCESS)
        {
            IAPManager.Instance.ItemTxClient.UpdateUserCache(transaction.purchaseResult.itemTxOutput);
        }
        ScreenManager.Instance.PopScreen<WaitingScreen>();
    }
}
