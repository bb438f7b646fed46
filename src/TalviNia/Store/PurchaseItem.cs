using online.common.services.iap;

namespace TalviNia.Store
{
    /// <summary>
    /// An item of a store catalog: its platform store sku and price, the item transaction that
    /// grants it (and its cost, when bought with the game's currency), how many it gives, and the
    /// CMS images that show it.
    /// </summary>
    public class PurchaseItem
    {
        public string name { get; set; }
        public string sku { get; set; }
        public string catalogName { get; set; }
        public int itemTx_id { get; set; }
        public int quantity { get; set; }
        public string cmsImageName { get; set; }
        public string cookie { get; set; }
        public PurchasePriceDTO PurchasePrice { get; set; }
    }
}
