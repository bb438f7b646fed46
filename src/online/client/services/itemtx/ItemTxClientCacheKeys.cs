/*
 * String keys under which the ItemTx client caches its data, covering item definitions, slots,
 * transactions, their tags and parameters, schedules and item instances.
 */
namespace online.client.services.itemtx
{
    /// <summary>
    /// Cache key values used by the ItemTx Client
    /// </summary>
    public static class ItemTxClientCacheKeys
    {
        /// <summary>
        /// The values are literal strings, so renaming one leaves entries already cached under the
        /// old string unreachable through the new key.
        /// </summary>
        public const string ITEMDEF = "ItemDef";
        public const string ITEMDEFTAG = "ItemDefTag";
        public const string ITEMDEF_ITEMDEFTAG = "ItemDef_itemDefTag";

        public const string ITEMSLOT = "ItemSlot";

        public const string ITEMTX = "ItemTx";
        public const string ITEMTXTAG = "ItemTxTag";
        public const string ITEMTX_ITEMTXTAG = "ItemTx_itemTxTag";

        public const string ITEMTXPARAM = "ItemTxParam";
        public const string ITEMTXRUSHPRICE = "ItemTxRushPrice";
        public const string ITEMTXCONVERSIONPARAM = "ItemTxConversionParam";

        public const string ITEMTXPARAMDELAYED = "ItemTxParamDelayed";

        public const string ITEMTXSCHEDULEDEF = "ItemTxScheduleDef";
        public const string ITEMTXSCHEDULEINSTANCE = "ItemTxScheduleInstance";

        public const string ITEMINSTANCE = "ItemInstance";
    }
}
