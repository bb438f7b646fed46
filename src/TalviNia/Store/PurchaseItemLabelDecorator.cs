using System.Collections.Generic;

namespace TalviNia.Store
{
    /// <summary>
    /// Shows a store tile's purchase item: its name in the title and its price (the amount and its
    /// currency) in the price label.
    /// </summary>
    public class PurchaseItemLabelDecorator : UIDecorator
    {
        public UILabel title;
        public UILabel price;

        public override void Decorate(Dictionary<string, object> metaData)
        {
            if (metaData.ContainsKey("purchaseItem"))
            {
                PurchaseItem item = (PurchaseItem)metaData["purchaseItem"];
                title.text = item.name;
                price.text = item.PurchasePrice.Price + " " + item.PurchasePrice.Currency;
            }
        }
    }
}
