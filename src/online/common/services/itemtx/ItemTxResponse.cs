namespace online.common.services.itemtx
{
    /// <summary>
    /// The outcome of an item transaction: per transaction instance, its result and the item
    /// instances it changed (a destroyed one has isDestroyed set).
    /// </summary>
    public class ItemTxResponse
    {
        public enum Result
        {
            Success,
            Failure_RequirementsNotMet
        }

        public class TxInstanceOutputDTO
        {
            public Result result { get; set; }
            public ItemInstanceDTO[] itemsChanged { get; set; }
        }

        public class TxOutputDTO
        {
            public TxInstanceOutputDTO[] txInstanceOutputs { get; set; }
        }

        public TxOutputDTO txOutput { get; set; }
    }

    [RhRoute("/itemtx/run", "POST")]
    [RhAuthenticated]
    public class RunItemTxRequest
    {
        public long itemTx_id { get; set; }
    }
}
