/*
 * Event payloads for store interactions: tile, buy and character clicks pass the clicked
 * GameObject, and a marketing code submission passes the code text.
 */
using System;
using UnityEngine;

public class OnStoreItemTileClick : EventArgs
{
    public GameObject StoreItem;
}

public class OnStoreItemBuyClick : EventArgs
{
    public GameObject BuyButton;
}

public class OnCharacterItemClick : EventArgs
{
    public GameObject CharacterItem;
    public Rules.Wargear CharacterDescription;
    public bool Purchase;
}

public class OnMarketingCodeSubmit : EventArgs
{
    public string MarketingCode;
}
