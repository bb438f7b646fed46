/*
 * Holds one wargear as offered in a store. The constructor looks up the localized display name,
 * copies the level values as given and asks ItemLogic for a price at the current level in the
 * chosen currency.
 */
using TalviNia;
using Rules;
using carnage.common.services.players;

public class StoreItem
{    
    public readonly string ItemName;
    public readonly int ItemLevel;
    public readonly int MaxLevel;
    public readonly int StartLevel;
    public readonly int SubUpgrades;
    public readonly GameConst.Price Price;
    public readonly long ItemDefId;
    public readonly Wargear Wargear;
    
    public readonly AugmentorInstance[] Augmentors;
    
    public StoreItem(Wargear wargear, int itemStartLevel, int itemLevel, int itemMaxLevel, int itemSubUpgrades, GameConst.Currency itemCurrencyType)
    {
        ItemName = LocManager.Instance.GetLocString(wargear.locName.id);

        StartLevel = itemStartLevel;
        ItemLevel = itemLevel;
        MaxLevel = itemMaxLevel;
        SubUpgrades = itemSubUpgrades;
        Price = ItemLogic.GenerateItemPrice(itemLevel, wargear, itemCurrencyType);
        // The id is built by CarnTxUtil, so it sits in the wargear range: tag 1000 in the upper 32
        // bits, wargear id in the lower 32.
        ItemDefId = CarnTxUtil.WargearIdToItemDefId(wargear.id);
        Wargear = wargear;
    }
}
