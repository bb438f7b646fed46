/*
 * Event payloads for the inventory and store screens: item selection, buying, claiming, selling,
 * upgrades, wargear moves, augmentor attachment and supply caches. Most take an ItemInstanceDTO or
 * a StoreItem in their constructor and keep it in a readonly field, so a payload cannot be
 * repointed after it is built. The objects it refers to are not copied. The classes with no fields
 * signal only by their type.
 */
using System;
using UnityEngine;

/// <summary>
/// The fields are public and settable, so this payload is built with an object initializer rather
/// than a constructor.
/// </summary>
public class InventoryItemAddedEventArgs : System.EventArgs
{
    public UnityEngine.GameObject NewItemInInventory;
    public int NumItemsLeftInStore;
}

public class PopulateInventoryStoreEvent : System.EventArgs
{
    public string category;
}

/// <summary>
/// The select-store-item and buy payloads carry a StoreItem; the select, equipped-select, claim,
/// sell and augmentor-upgrade payloads carry an ItemInstanceDTO instead.
/// </summary>
public class SelectStoreItemEventArgs : System.EventArgs
{
    public readonly StoreItem StoreItem;

    public SelectStoreItemEventArgs(StoreItem storeItem)
    {
        this.StoreItem = storeItem;
    }
}

public class SelectItemEventArgs : System.EventArgs
{
    public readonly online.common.services.itemtx.ItemInstanceDTO ItemInstance;

    public SelectItemEventArgs(online.common.services.itemtx.ItemInstanceDTO itemInstance)
    {
        this.ItemInstance = itemInstance;
    }
}

/// <summary>
/// Same shape as SelectItemEventArgs; being a separate type lets listeners tell an equipped
/// selection from an inventory one by type alone.
/// </summary>
public class SelectEquippedItemEventArgs : System.EventArgs
{
    public readonly online.common.services.itemtx.ItemInstanceDTO ItemInstance;

    public SelectEquippedItemEventArgs(online.common.services.itemtx.ItemInstanceDTO itemInstance)
    {
        this.ItemInstance = itemInstance;
    }
}

public class BuyItemEventArgs : System.EventArgs
{
    public readonly StoreItem StoreItem;

    public BuyItemEventArgs(StoreItem storeItem)
    {
        this.StoreItem = storeItem;
    }
}

public class ClaimRewardItemEventArgs : System.EventArgs
{
    public readonly online.common.services.itemtx.ItemInstanceDTO ItemInstance;

    public ClaimRewardItemEventArgs(online.common.services.itemtx.ItemInstanceDTO itemInstance)
    {
        this.ItemInstance = itemInstance;
    }
}

public class SellItemEventArgs : System.EventArgs
{
    public readonly online.common.services.itemtx.ItemInstanceDTO ItemInstance;

    public SellItemEventArgs(online.common.services.itemtx.ItemInstanceDTO itemInstance)
    {
        this.ItemInstance = itemInstance;
    }
}
/// <summary>
/// Bundles the item with a price and an upgrade type; all three are fixed at construction.
/// </summary>
public class UpgradeWargearEventArgs : System.EventArgs
{
    public readonly online.common.services.itemtx.ItemInstanceDTO ItemInstance;
    public readonly GameConst.Price Price;
    public readonly carnage.common.services.carnitemtx.UpgradeType UpgradeType;
    
    public UpgradeWargearEventArgs(
        online.common.services.itemtx.ItemInstanceDTO itemInstance
        , GameConst.Price price
        , carnage.common.services.carnitemtx.UpgradeType upgradeType)
    {
        this.ItemInstance = itemInstance;
        this.Price = price;
        this.UpgradeType = upgradeType;
    }
}

public class UpgradeAugmentorEventArgs : System.EventArgs
{
    public readonly online.common.services.itemtx.ItemInstanceDTO ItemInstance;

    public UpgradeAugmentorEventArgs(online.common.services.itemtx.ItemInstanceDTO itemInstance)
    {
        this.ItemInstance = itemInstance;
    }
}

/// <summary>
/// Holds both an equipped side and an unequipped side of a move, each with slot id and sequence.
/// </summary>
public class MovedWargearEventArgs : System.EventArgs
{

    public readonly string Slot;
    public readonly online.common.services.itemtx.ItemInstanceDTO EquippedItem;
    public readonly online.common.services.itemtx.ItemInstanceDTO UnequippedItem;
    public readonly long EquippedSlotId;
    public readonly long EquippedSlotSequence;
    public readonly long UnequippedSlotId;
    public readonly long UnequippedSlotSequence;
    

    /// <summary>
    /// Only the equipped side is set here; UnequippedItem, UnequippedSlotId and
    /// UnequippedSlotSequence keep their defaults of null and 0.
    /// </summary>
    public MovedWargearEventArgs(string slot, online.common.services.itemtx.ItemInstanceDTO equippedItem
        , long equippedSlotId, long equippedSlotSequence
        )
    {
        Slot = slot;
        EquippedItem = equippedItem;
        EquippedSlotId = equippedSlotId;
        EquippedSlotSequence = equippedSlotSequence;
    }

}

/// <summary>
/// Pairs each item's DTO with its rules instance, one pair for the wargear and one for the
/// augmentor, plus an index passed through unchanged.
/// </summary>
public class AttachAugmentorToWargearArgs : System.EventArgs
{
    public readonly online.common.services.itemtx.ItemInstanceDTO WargearItem;
    public readonly Rules.WargearInstance Wargear;
    public readonly online.common.services.itemtx.ItemInstanceDTO AugmentorItem;
    public readonly Rules.AugmentorInstance Augmentor;
    public readonly int Index;

    public AttachAugmentorToWargearArgs(online.common.services.itemtx.ItemInstanceDTO wargearItem, Rules.WargearInstance wargear
        , online.common.services.itemtx.ItemInstanceDTO augmentorItem, Rules.AugmentorInstance augmentor
        , int index )
    {
        this.WargearItem = wargearItem;
        this.Wargear = wargear;
        this.AugmentorItem = augmentorItem;
        this.Augmentor = augmentor;
        this.Index = index;
    }
}

/// <summary>
/// Unlike the attach payload, this holds the augmentor's rules description rather than an instance.
/// </summary>
public class AugmentorSelected : System.EventArgs
{
    public readonly online.common.services.itemtx.ItemInstanceDTO AugmentorItem;
    public readonly Rules.Augmentor AugmentorDesc;

    public AugmentorSelected(online.common.services.itemtx.ItemInstanceDTO augmentorItem, Rules.Augmentor augmentorDesc)
    {
        this.AugmentorItem = augmentorItem;
        this.AugmentorDesc = augmentorDesc;
    }
}

/// <summary>
/// Identifies the opened cache by its instance id only, not by DTO.
/// </summary>
public class SupplyCacheOpenedEventArgs : System.EventArgs
{
    public readonly long SupplyCacheInstanceId;
    public SupplyCacheOpenedEventArgs(long supplyCacheInstanceId)
    {
        this.SupplyCacheInstanceId = supplyCacheInstanceId;
    }
}

public class EmptyInventoryEvent : System.EventArgs
{
    
}

public class ExpandInventoryEvent : System.EventArgs
{
    
}

public class InventoryScreenServerCallSuccessEvent : System.EventArgs
{

}

public class InventoryScreenLoseFocusEventArgs : System.EventArgs
{
    
}

public class OnCharacterAttributesChanged : EventArgs
{

}

public class SelectInventoryCharacterEventArgs : EventArgs
{

}

public class OnSupplyCacheAddedToStore : EventArgs
{

}

public class OpenSupplyCacheEventArgs : System.EventArgs
{

}

public class OnSupplyCacheOpening : System.EventArgs
{

}

/// <summary>
/// Settable fields pair a wargear instance with its item DTO; this payload is built by object
/// initializer.
/// </summary>
public class OnDisplayingWargearInfo : EventArgs
{
    public Rules.WargearInstance wargear;
    public online.common.services.itemtx.ItemInstanceDTO item;
}

public class RefreshPlayerBarEventArgs : EventArgs
{
    public bool AnimateChange;
}
