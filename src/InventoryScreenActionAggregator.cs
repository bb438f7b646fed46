/*
 * Collects the player's inventory actions on the inventory screen as a queue of
 * InventoryCommandDTO entries and sends them to the server in one UpdateInventoryState request.
 * Initialize subscribes to the EventBus and snapshots the owned items, and OnPop unsubscribes and
 * flushes the queue. Moves, attaches and augmentor upgrades only queue commands. Losing focus,
 * opening a supply cache, expanding the inventory and selling an item flush the queue through
 * SaveState. A successful save reports the sent commands, rebuilds the item snapshot and keeps any
 * commands queued while the call was in flight; a failed save puts the sent commands back at the
 * head of the queue.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wargear = Rules.Wargear;
using online.common.services.itemtx;
using carnage.common.services.carnitemtx;
using carnage.common.services.players;

public class InventoryScreenActionAggregator 
{
    /// <summary>
    /// This is the state of all the items at the time this is created. We use it to do some initial setup and then rebuild it after any updates.
    /// </summary>
    private Dictionary<long, ItemInstanceDTO> itemInstancesById = new Dictionary<long, ItemInstanceDTO>();
    /// <summary>
    /// Count of supply cache items, set only in OnPop just before the final save. While it is above
    /// zero, SaveState sends a request even with no commands, and its success handler refreshes the
    /// PurchasedSupply category.
    /// </summary>
    private int supplyCacheItems = 0;
    /// <summary>
    /// Pending commands in the order the actions happened. SaveState swaps this list out while a
    /// request is in flight, so code must read the field each time rather than keep a reference to
    /// the list.
    /// </summary>
    private List<InventoryCommandDTO> commands = new List<InventoryCommandDTO>();

    // This is actually the id of the item def! This behavior is a result of how we are using an id as the instance id, guaranteed to be unique in this context.
    // We don't save purchased items to the server without all their sell data so this lookup cannot easily (desired) be replaced with an actual instance id.
    private Dictionary<long, PurchasedItemClientData> purchasedItemsClientData = new Dictionary<long, PurchasedItemClientData>();

    public InventoryScreenActionAggregator()
    {
    }

    /// <summary>
    /// Must run before any action is recorded and be paired with OnPop. The listeners are added
    /// before the snapshot is built, and the rebuild also empties the command queue.
    /// </summary>
    public void Initialize()  
    {
        EventBus.Instance.AddListener<InventoryScreenLoseFocusEventArgs>(OnInventoryScreenLoseFocus);
        EventBus.Instance.AddListener<MovedWargearEventArgs>(OnMovedWargearEvent);
        EventBus.Instance.AddListener<SupplyCacheOpenedEventArgs>(OnOpenedSupplyCache);
        EventBus.Instance.AddListener<ExpandInventoryEvent>(OnExpandInventory);
        EventBus.Instance.AddListener<AttachAugmentorToWargearArgs>(OnAttachedAugmentor);
        EventBus.Instance.AddListener<UpgradeAugmentorEventArgs>(OnAugmentorUpgraded);
        RebuildItemStatesTable();
        Log("OnEnterInventoryScreen");
    }

    /// <summary>
    /// Resets per-session state: it removes the instances recorded for purchases, drops the queued
    /// commands and reloads the owned items keyed by instance id. ToDictionary throws if the client
    /// returns two items with the same id.
    /// </summary>
    private void RebuildItemStatesTable()
    {
        // Remove previous temporarily added items
        foreach (var kvp in purchasedItemsClientData)
        {
            // pretendInstanceId is the instance id that was passed to OnPurchasedItem. It is taken
            // out of the client inventory before the owned items are reloaded below.
            CarnageOnlineManager.Instance.Client.RemoveItemFromInventory(kvp.Value.pretendInstanceId);
        }
        purchasedItemsClientData.Clear();
        commands.Clear();
        itemInstancesById = CarnageOnlineManager.Instance.Client.GetActiveCharacterOwnedItems().ToDictionary(x => x.id, x => x);
    }

    public void OnPop()
    {
        EventBus.Instance.RemoveListener<InventoryScreenLoseFocusEventArgs>(OnInventoryScreenLoseFocus);
        EventBus.Instance.RemoveListener<MovedWargearEventArgs>(OnMovedWargearEvent);
        EventBus.Instance.RemoveListener<SupplyCacheOpenedEventArgs>(OnOpenedSupplyCache);
        EventBus.Instance.RemoveListener<ExpandInventoryEvent>(OnExpandInventory);
        EventBus.Instance.RemoveListener<AttachAugmentorToWargearArgs>(OnAttachedAugmentor);
        EventBus.Instance.RemoveListener<UpgradeAugmentorEventArgs>(OnAugmentorUpgraded);

        // Counted here so that SaveState sends even an empty command list when supply cache items
        // remain, and refreshes the PurchasedSupply store on success.
        supplyCacheItems = CarnageOnlineManager.Instance.Client.GetActiveCharacterSupplyCacheItems().Count();
        SaveState(CreateRequest(commands));
    }

    private void SaveState(CarnUpdateInventoryStateRequest request, System.Action onSuccess = null)
    {
        // Nothing is sent when there is no command, no cache to open, no expansion and no supply
        // cache item counted by OnPop.
        if (request.commands.Count > 0 || request.SupplyCacheToOpen != 0 || request.ExpandInventory || supplyCacheItems > 0)
        {
            // Every caller builds the request from commands, so sent is the same list object the
            // request carries. A fresh list takes any actions made while the call is in flight.
            var sent = commands;
            commands = new List<InventoryCommandDTO>();
            Singleton<LucyRequestDispatcher>.Instance.Call(
                CarnageOnlineManager.Instance.Client.PlayerClient.UpdateInventoryState(request)
                    .WithFailureHandler((req, reason, desc) =>
                    {
                        GARLETORDebug.LogError(string.Format("Failed to save inventory state. Reason: {0}, description: {1}", reason, desc));
                        // Puts the unsent commands back ahead of any queued since, keeping their
                        // order, so the next save resends them. Example: sent [move A] and queued
                        // during the call [sell B] become [move A, sell B] after a failure.
                        commands.InsertRange(0, sent);
                        return false;
                    })
                    .WithSuccessHandler(x =>
                    {
                        Log("Call to server succeeded");
                        // Important so that the next time we load the state up we use the latest inventory info
                        var pending = commands;
                        // A retried request's commands were queued again by its failure; they have now gone out.
                        pending.RemoveAll(c => sent.Contains(c));
                        // commands points at sent for two steps. ReportAnalytics then reports
                        // exactly what went out, and the Clear inside RebuildItemStatesTable
                        // empties that list rather than the pending one, which is restored right
                        // after.
                        commands = sent;
                        ReportAnalytics();
                        RebuildItemStatesTable();
                        commands = pending;
                        EventBus.Instance.Send(new InventoryScreenServerCallSuccessEvent());
                        EventBus.Instance.Send(new RefreshPlayerBarEventArgs { AnimateChange = true });

                        // Refresh UI after opened a supply cache - only doing this on supply cache open because normal inventory updates shouldn't change 'new' state
                        if (request.SupplyCacheToOpen != 0 || supplyCacheItems > 0)
                        {
                            EventBus.Instance.Send(new PopulateInventoryStoreEvent() { category = "PurchasedSupply" });
                        }
                        if (onSuccess != null)
                        {
                            onSuccess();
                        }
                    }));
        }
    }

    /// <summary>
    /// Losing focus flushes whatever has been queued so far.
    /// </summary>
    private void OnInventoryScreenLoseFocus(object sender, InventoryScreenLoseFocusEventArgs e)
    {
        SaveState(CreateRequest(commands));
    }

    private void OnMovedWargearEvent(object sender, MovedWargearEventArgs args)
    {
        // Equipping wargear is recorded as a move to the equipped slot and sequence.
        OnMovedItem(args.EquippedItem, args.EquippedSlotId, args.EquippedSlotSequence);
    }

    public void OnOpenedSupplyCache(object sender, SupplyCacheOpenedEventArgs args)
    {
        SaveState(CreateRequest(commands, args.SupplyCacheInstanceId));
    }

    public void OnExpandInventory(object sender, ExpandInventoryEvent args)
    {
        // Analytics is reported before the save, using the current size. The last argument is a
        // page number: with 40 slots and 20 slots per page, 40 / 20 + 1 = 3 in integer division.
        CarnageLeanplum.VirtualCurrencyExpandInventoryEvent(
            ReflectionCache.Instance.StringToEnum<GameConst.Currency>(Rules.GameTuningData.Get().inventoryTuning.additionalSlotCurrencyType),
            ItemLogic.GetInventoryExpansionCost(CarnageOnlineManager.Instance.Client.GetActiveCharacterInventorySize()),
            "Expand Inventory",
            CarnageOnlineManager.Instance.Client.GetActiveCharacterInventorySize() / Rules.GameTuningData.Get().inventoryTuning.inventorySlotsPerPage + 1);

        SaveState(CreateRequest(commands, expandInventory: true));
    }

    public void OnAttachedAugmentor(object sender, AttachAugmentorToWargearArgs args)
    {
        // Attaching only queues a command. The source is the augmentor's slot, the destination is
        // the wargear's slot, and attachIndex is the position on the wargear.
        commands.Add(new InventoryCommandDTO
        {
            commandType = InventoryCommandDTO.CommandType.attach,
            itemDefId = args.AugmentorItem.itemDef_id,
            itemSlotId = (long)args.AugmentorItem.itemSlot_id,
            itemSlotSequence = args.AugmentorItem.itemSlotSequence,
            moveToSlotId = (long)args.WargearItem.itemSlot_id,
            moveToSlotSequence = args.WargearItem.itemSlotSequence,
            targetItemDefId = args.WargearItem.itemDef_id,
            attachIndex = args.Index
        });
    }

    public void OnPurchasedItem(ItemInstanceDTO itemInstance, StoreItem storeItem, GameConst.Price price)
    {
        // Keyed by item def id, so each def can be recorded once between rebuilds; Dictionary.Add
        // throws on a repeat. The store level is stored as both the start and the current level.
        purchasedItemsClientData.Add(itemInstance.itemDef_id, new PurchasedItemClientData { start = storeItem.ItemLevel, current = storeItem.ItemLevel , maxLevel = storeItem.MaxLevel, pretendInstanceId = itemInstance.id});
        commands.Add(new InventoryCommandDTO
        {
            commandType = InventoryCommandDTO.CommandType.buy,
            itemDefId = itemInstance.itemDef_id,
            itemSlotId = (long)itemInstance.itemSlot_id,
            itemSlotSequence = itemInstance.itemSlotSequence,
            currencyType = price.Currency
        });
        Singleton<OnboardingManager>.Instance.RunGearPurchasedEvent();
        Wargear gear = itemInstance.GetWargear();
        // The analytics amount is computed from the item level, wargear and currency rather than
        // taken from price.
        var generatedPrice = ItemLogic.GenerateItemPrice(itemInstance.level, gear, price.Currency);
        CarnageLeanplum.VirtualCurrencyEvent( gear, price.Currency, generatedPrice.Amount, itemInstance.level, "Buy" ); 
    }

    public void OnClaimedItem(ItemInstanceDTO itemInstance)
    {
        // The claimed item goes to the next sequence in the active character's inventory slot.
        long nextSlotId = CarnageOnlineManager.Instance.Client.ActiveCharacterInventorySlotId;
        long nextSequence = CarnageOnlineManager.Instance.Client.GetNextSequenceForActiveCharacter();
        // Queued before the item's slot fields change, so the move command's source is the old
        // slot and its destination the new one.
        OnMovedItem(itemInstance, nextSlotId, nextSequence);
        itemInstance.itemSlot_id = nextSlotId;
        itemInstance.itemSlotSequence = nextSequence;

        // Add throws if the instance id is already in the snapshot.
        itemInstancesById.Add(itemInstance.id, itemInstance);
    }

    public void OnMovedItem(ItemInstanceDTO itemInstance, long movedToSlotId, long movedToSlotSequence)
    {
        commands.Add(new InventoryCommandDTO
        {
            commandType = InventoryCommandDTO.CommandType.move,
            itemDefId = itemInstance.itemDef_id,
            itemSlotId = (long)itemInstance.itemSlot_id,
            itemSlotSequence = itemInstance.itemSlotSequence,
            moveToSlotId = movedToSlotId,
            moveToSlotSequence = movedToSlotSequence
        });
    }

    /// <summary>
    /// Queues one unattach command for each non-null entry in the wargear's augmentor array, with
    /// attachIndex set to the entry's index, and clears attachedTo in each augmentor's local
    /// metadata. Returns with nothing queued when the wargear metadata or its array is null.
    /// Example: augmentors [5, null, 9] queue two commands, with indices 0 and 2.
    /// </summary>
    public void UnattachAllAugmentors(ItemInstanceDTO itemInstance, ItemInstanceMetadata meta)
    {
        if (meta.wargearMeta == null || meta.wargearMeta.augmentors == null)
            return;

        for (int i = 0, count = meta.wargearMeta.augmentors.Length; i < count; ++i)
        {
            var augmentId = meta.wargearMeta.augmentors[i];
            if (augmentId == null)
                continue;

            // Each entry is an item instance id. The augmentor's own slot becomes the command's
            // source and the wargear's slot its destination.
            var augmentInstance = CarnageOnlineManager.Instance.Client.GetItemInstanceDTOFromId((long)augmentId);

            commands.Add(new InventoryCommandDTO
            {
                commandType = InventoryCommandDTO.CommandType.unattach,
                itemDefId = augmentInstance.itemDef_id,
                itemSlotId = (long)augmentInstance.itemSlot_id,
                itemSlotSequence = augmentInstance.itemSlotSequence,
                moveToSlotId = (long)itemInstance.itemSlot_id,
                moveToSlotSequence = itemInstance.itemSlotSequence,
                targetItemDefId = itemInstance.itemDef_id,
                attachIndex = i
            });

            var augmentMeta = augmentInstance.GetMetaData();
            augmentMeta.augmentorMeta.attachedTo = default(long?);
            augmentInstance.SetMetaData(augmentMeta);
        }
        itemInstance.SetMetaData(meta);
    }

    /// <summary>
    /// Augmentors are unattached first so their commands come before the sell command, and then the
    /// queue is saved at once. onSuccess runs only after the server accepts the whole queue.
    /// </summary>
    public void OnSoldItem(ItemInstanceDTO itemInstance, System.Action onSuccess = null)
    {
        var meta = itemInstance.GetMetaData();
        UnattachAllAugmentors(itemInstance, meta);
        // Quantity is set to zero locally before the server confirms the sale.
        itemInstance.quantity = 0;

        commands.Add(new InventoryCommandDTO
        {
            commandType = InventoryCommandDTO.CommandType.sell,
            itemDefId = itemInstance.itemDef_id,
            itemSlotId = (long)itemInstance.itemSlot_id,
            itemSlotSequence = itemInstance.itemSlotSequence,
            itemPreviewLootLevel = itemInstance.level,
            itemPreviewInstanceId = itemInstance.id
        });
        SaveState(CreateRequest(commands), onSuccess);
    }

    void OnAugmentorUpgraded(object sender, UpgradeAugmentorEventArgs args)
    {
        // An augmentor upgrade carries no currency type, unlike the wargear upgrade below.
        commands.Add(new InventoryCommandDTO
        {
            commandType = InventoryCommandDTO.CommandType.upgrade,
            itemDefId = args.ItemInstance.itemDef_id,
            itemSlotId = (long)args.ItemInstance.itemSlot_id,
            itemSlotSequence = args.ItemInstance.itemSlotSequence
        });
    }

    public void OnUpgradedWargear(ItemInstanceDTO itemInstance, GameConst.Price price, UpgradeType upgradeType)
    {
        commands.Add(new InventoryCommandDTO
        {
            commandType = InventoryCommandDTO.CommandType.upgrade,
            itemDefId = itemInstance.itemDef_id,
            itemSlotId = (long)itemInstance.itemSlot_id,
            itemSlotSequence = itemInstance.itemSlotSequence,
            currencyType = price.Currency
        });
        Singleton<OnboardingManager>.Instance.RunItemUpgradeFinishedEvent();

        Wargear gear = itemInstance.GetWargear();
        // Stays 0 for a currency other than Soft or Hard, and that 0 is still reported to
        // analytics.
        float cost = 0;
        if (price.Currency == GameConst.Currency.Soft)
        {
            cost = ItemLogic.GenerateItemUpgradePrice(itemInstance.level, price.Currency, gear);
        }
        else if(price.Currency == GameConst.Currency.Hard)
        {
            // The premium price spans the current level to the next one.
            cost = ItemLogic.GenerateUpgradePremiumPrice(itemInstance.level, itemInstance.level + 1, gear).Amount;
        }
        else
        {
            GARLETORDebug.LogError("InventoryScreenActionAggregator.OnUpgradedItem has an upgrade reported of a currency type not supported in Leanplum: " + price.Currency.ToString());
        }

        CarnageLeanplum.VirtualCurrencyEvent(gear, price.Currency, cost, itemInstance.level, "Upgrade");
    }

    /// <summary>
    /// Queues an upgradeMaxLevel command and reports its cost. Social and Hard are priced; any
    /// other currency is logged and reported with a cost of 0.
    /// </summary>
    public void OnUpgradedMaxLevelItem(ItemInstanceDTO itemInstance, GameConst.Price price, UpgradeType upgradeType) 
    {
        commands.Add(new InventoryCommandDTO
        {
            commandType = InventoryCommandDTO.CommandType.upgradeMaxLevel,
            itemDefId = itemInstance.itemDef_id,
            itemSlotId = (long)itemInstance.itemSlot_id,
            itemSlotSequence = itemInstance.itemSlotSequence,
            currencyType = price.Currency
        });

        Wargear gear = itemInstance.GetWargear();
        float cost = 0;
        if (price.Currency == GameConst.Currency.Social)
        {
            // Both level arguments are the current level here, unlike the span from level to level
            // + 1 used for a Hard wargear upgrade.
            cost = ItemLogic.GenerateUpgradeMaxItemLevelPrice(itemInstance.level, itemInstance.level).Amount;
        }
        else if (price.Currency == GameConst.Currency.Hard)
        {
            cost = ItemLogic.GenerateUpgradePremiumPrice(itemInstance.level, itemInstance.level, gear).Amount;
        }
        else
        {
            GARLETORDebug.LogError("InventoryScreenActionAggregator.OnUpgradedMaxLevel has an max power upgrade reported of a currency type not supported: " + price.Currency.ToString());
        }

        CarnageLeanplum.VirtualCurrencyEvent(gear, price.Currency, cost, itemInstance.level, "Upgrade Max Level");
    }
        
    // We aren't sending this to the server
    private class PurchasedItemClientData
    {
        /// <summary>
        /// Instance id of the purchased item, removed from the client inventory by
        /// RebuildItemStatesTable.
        /// </summary>
        public long pretendInstanceId;
        /// <summary>
        /// Levels copied from the store item at the time of purchase.
        /// </summary>
        public int start;
        public int current;
        public int maxLevel;
    }

    /// <summary>
    /// The request holds the list itself, not a copy, and SaveState relies on this. OpenCache is
    /// read from InventoryScreen.openCache at the moment the request is built.
    /// </summary>
    private static CarnUpdateInventoryStateRequest CreateRequest(List<InventoryCommandDTO> newCommands, long supplyCacheToOpen = 0, bool expandInventory = false) 
    {
        var request = new CarnUpdateInventoryStateRequest
        {
            commands        = newCommands,
            SupplyCacheToOpen = supplyCacheToOpen,
            ExpandInventory = expandInventory,
            OpenCache = InventoryScreen.openCache
        };

        return request;
    }

    private void ReportAnalytics()
    {
        // Runs while commands points at the sent list, so only commands that reached the server
        // are reported.
        CarnageLeanplum.ReportInventoryCommands(commands);
    }

    private static void Log(string message)
    {
    }
}
