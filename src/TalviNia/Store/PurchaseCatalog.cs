using System.Collections.Generic;

namespace TalviNia.Store
{
    /// <summary>
    /// A named store catalog, its items and its CMS images (comma-separated names).
    /// </summary>
    public class PurchaseCatalog
    {
        public string name { get; set; }
        public string cmsImageNames { get; set; }
        public List<PurchaseItem> purchaseItems { get; set; }
    }
}
