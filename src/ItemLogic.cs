using System;
using Rules;

/// <summary>
/// Prices and levels of wargear. An item's price in a currency is its wargear's price in that
/// currency (cashprice for silver, premiumprice for gold, socialprice for blood ore) scaled by the
/// data's progression graph at the item's level (in the free currencies, for what a supply cache
/// found, it costs nothing); selling gives half of it back and a level-up
/// costs a quarter of the price at the next level. Gold upgrades cost the wargear's rarity per
/// level, a higher level cap costs blood ore by the cap, and each inventory page costs more
/// than the last. An augmentor's next rank costs silver by its value.
/// </summary>
public static class ItemLogic
{
    private const int MAX_LEVEL_PER_RARITY = 2;
    private const int MAX_LEVEL_PRICE_PER_LEVEL = 10;
    private const int INVENTORY_PAGE_PRICE = 10;

    private static float Scale(int level)
    {
        Graph graph = RulesManager.instance.GetByName<Graph>(GameConst.Globals.progressionGraphName, false);
        return graph != null ? graph.Evaluate(level) : 1.0f;
    }

    private static float BasePrice(Wargear wargear, GameConst.Currency currency)
    {
        switch (currency)
        {
            case GameConst.Currency.Soft:
            case GameConst.Currency.FreeSoft:
                return wargear.cashprice;
            case GameConst.Currency.Hard:
                return wargear.premiumprice;
            case GameConst.Currency.Social:
            case GameConst.Currency.FreeSocial:
                return wargear.socialprice;
            default:
                return 0.0f;
        }
    }

    /// <summary>
    /// An item offered in a free currency (what a supply cache found) costs nothing to take.
    /// </summary>
    public static GameConst.Price GenerateItemPrice(int level, Wargear wargear, GameConst.Currency currency)
    {
        bool free = currency == GameConst.Currency.FreeSoft || currency == GameConst.Currency.FreeSocial;
        return new GameConst.Price(currency, free ? 0 : ValueAt(level, wargear, currency));
    }

    public static int GenerateItemSellPrice(int level, GameConst.Currency currency, Wargear wargear)
    {
        return ValueAt(level, wargear, currency) / 2;
    }

    private static int ValueAt(int level, Wargear wargear, GameConst.Currency currency)
    {
        return (int)Math.Round(BasePrice(wargear, currency) * Scale(level));
    }

    public static int GenerateItemUpgradePrice(int level, GameConst.Currency currency, Wargear wargear)
    {
        return Math.Max(1, GenerateItemPrice(level + 1, wargear, currency).Amount / 4);
    }

    /// <summary>
    /// The gold price of taking an item from level to targetLevel (at least one level's worth).
    /// </summary>
    public static GameConst.Price GenerateUpgradePremiumPrice(int level, int targetLevel, Wargear wargear)
    {
        return new GameConst.Price(GameConst.Currency.Hard, Math.Max(1, targetLevel - level) * Math.Max(1, wargear.rarity));
    }

    public static GameConst.Price GenerateUpgradeMaxItemLevelPrice(int level, int maxLevel)
    {
        return new GameConst.Price(GameConst.Currency.Social, MAX_LEVEL_PRICE_PER_LEVEL * Math.Max(1, maxLevel));
    }

    /// <summary>
    /// The silver price of raising an augmentor from its rank to the next: its value by that rank.
    /// </summary>
    public static int GenerateAugmentorUpgradePrice(int level, Augmentor augmentor)
    {
        return Math.Max(1, (int)augmentor.value) * (level + 1);
    }

    /// <summary>
    /// The price of one more inventory page, by the pages already owned.
    /// </summary>
    public static int GetInventoryExpansionCost(int inventorySize)
    {
        int perPage = Math.Max(1, GameTuningData.Get().inventoryTuning.inventorySlotsPerPage);
        return INVENTORY_PAGE_PRICE * Math.Max(1, inventorySize / perPage);
    }

    /// <summary>
    /// A found item's level: between the level it was found at and the finder's level.
    /// </summary>
    public static int GenerateItemLevel(int level, int finderLevel)
    {
        return Math.Max(1, (level + finderLevel + 1) / 2);
    }

    public static int GenerateItemMaxLevel(int level, int rarity)
    {
        return level + MAX_LEVEL_PER_RARITY * Math.Max(1, rarity);
    }
}
