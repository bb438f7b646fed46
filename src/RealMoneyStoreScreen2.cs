using System.Collections.Generic;
using TalviNia.Store;
using TalviNia.Store.VirtualCurrencyPurchaseFlow;
using UnityEngine;

/// <summary>
/// The premium store: a tab per store catalog and the items of the chosen one, each in a tile that
/// its decorators dress from the item. An item without a platform sku is paid in the game's
/// currency through the virtual-currency provider, under a waiting screen, and its tile's
/// decorators then hear how the purchase went; an item with a sku is bought with real money
/// through the IAP manager.
/// </summary>
public class RealMoneyStoreScreen2 : UIScreen
{
    [SerializeField]
    UIGrid m_tabGrid = null;
    [SerializeField]
    UIButton m_tabPrefab = null;
    [SerializeField]
    UIGrid m_itemGrid = null;
    [SerializeField]
    UIButton m_itemPrefab = null;

    List<PurchaseCatalog> m_catalogs;
    IVCPurchaseProvider m_vcPurchaseProvider = new CarnageVCPurchaseProvider();

    public void Setup(List<PurchaseCatalog> catalogs, int tabIndex)
    {
        m_catalogs = catalogs;
        for (int i = 0; i < catalogs.Count; i++)
        {
            int catalogIndex = i;
            UIButton tab = NGUITools.AddChild(m_tabGrid.gameObject, m_tabPrefab.gameObject).GetComponent<UIButton>();
            tab.name = catalogs[i].name;
            EventDelegate.Set(tab.onClick, () => ShowCatalog(catalogIndex));
        }
        m_tabGrid.Reposition();
        ShowCatalog(tabIndex);
    }

    public void ShowCatalog(int tabIndex)
    {
        foreach (Transform tile in m_itemGrid.transform)
        {
            NGUITools.Destroy(tile.gameObject);
        }
        foreach (PurchaseItem item in m_catalogs[tabIndex].purchaseItems)
        {
            UIButton tile = NGUITools.AddChild(m_itemGrid.gameObject, m_itemPrefab.gameObject).GetComponent<UIButton>();
            tile.name = item.name;
            Decorate(tile, "purchaseItem", item);
            EventDelegate.Set(tile.onClick, () => Buy(item, tile));
        }
        m_itemGrid.Reposition();
    }

    void Buy(PurchaseItem item, UIButton tile)
    {
        if (string.IsNullOrEmpty(item.sku))
        {
            ScreenManager.Instance.PushScreen<WaitingScreen>();
            m_vcPurchaseProvider.PurchaseVCItem(item, result =>
                Decorate(tile, "vcPurchaseFlowResult", new VCPurchaseFlowResult() { code = (VCPurchaseFlowResult.Code)result.resultCode }));
        }
        else
        {
            Singleton<IAPManager>.Instance.Purchase(item);
        }
    }

    static void Decorate(UIButton tile, string key, object value)
    {
        Dictionary<string, object> metaData = new Dictionary<string, object>() { { key, value } };
        foreach (UIDecorator decorator in tile.GetComponentsInChildren<UIDecorator>(true))
        {
            decorator.Decorate(metaData);
        }
    }
}
