/*
 * Holds the user's item data as last sent by the server and answers questions about it on the
 * device. CacheItemTxData rebuilds all four caches from a start answer, and UpdateUserCache then
 * merges transaction outputs into the instance cache; both raise OnItemTxCacheUpdated when done.
 * Resource generation is worked out locally from each generator's lastSaved time and its item
 * def's schedule, measured on the server clock. RunItemTx only builds the request; its output
 * reaches the cache only when passed to UpdateUserCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using online.client.bootstrap;
using online.common.services.itemtx;

namespace online.client.services.itemtx
{
    /// <summary>
    /// Keeps the user's item data as the server last gave it: item instances by id, slots by id,
    /// transaction lines by transaction id and resource generators by item def id. Transaction
    /// outputs are applied to the cache in order, an instance only ever moving forward in its
    /// changeNumber, and a destroyed instance leaving it. Generated resources are counted on the
    /// server's clock, the device clock less serverTimeDiff seconds.
    /// </summary>
    public class ItemTxClient : AbstractServiceClient
    {
        public readonly Dictionary<long, ItemInstanceDTO> userItemInstanceCache = new Dictionary<long, ItemInstanceDTO>();
        public readonly Dictionary<long, ItemSlotDTO> userItemSlotCache = new Dictionary<long, ItemSlotDTO>();
        /// <summary>
        /// Params grouped per transaction id, in the order the start answer listed them.
        /// </summary>
        readonly Dictionary<long, List<ItemTxParamDTO>> itemTxParamsByItemTxId = new Dictionary<long, List<ItemTxParamDTO>>();
        /// <summary>
        /// One schedule per generator item def id; a later schedule for the same def replaces an
        /// earlier one.
        /// </summary>
        readonly Dictionary<long, ItemTxScheduleDefDTO> scheduleDefsByItemDefId = new Dictionary<long, ItemTxScheduleDefDTO>();

        /// <summary>
        /// Seconds the device clock is ahead of the server's.
        /// </summary>
        public float serverTimeDiff;

        /// <summary>
        /// Raised after each change to the item instance cache.
        /// </summary>
        public event Action OnItemTxCacheUpdated;

        public ItemTxClient(RequestFactory requestFactory) : base(requestFactory)
        {
        }

        public void CacheItemTxData(StartItemTxSystemResponse resp)
        {
            // Everything is cleared before filling, so entries missing from the new answer do not
            // survive; null arrays in the answer count as empty.
            userItemInstanceCache.Clear();
            userItemSlotCache.Clear();
            itemTxParamsByItemTxId.Clear();
            scheduleDefsByItemDefId.Clear();
            foreach (ItemSlotDTO slot in resp.itemSlots ?? new ItemSlotDTO[0])
            {
                userItemSlotCache[slot.id] = slot;
            }
            foreach (ItemTxParamDTO param in resp.itemTxParams ?? new ItemTxParamDTO[0])
            {
                List<ItemTxParamDTO> list;
                if (!itemTxParamsByItemTxId.TryGetValue(param.itemTx_id, out list))
                {
                    itemTxParamsByItemTxId[param.itemTx_id] = list = new List<ItemTxParamDTO>();
                }
                list.Add(param);
            }
            foreach (ItemTxScheduleDefDTO scheduleDef in resp.itemTxScheduleDefs ?? new ItemTxScheduleDefDTO[0])
            {
                scheduleDefsByItemDefId[scheduleDef.itemDef_id] = scheduleDef;
            }
            foreach (ItemInstanceDTO item in resp.itemInstances ?? new ItemInstanceDTO[0])
            {
                userItemInstanceCache[item.id] = item;
            }
            CacheUpdated();
        }

        public void UpdateUserCache(ItemTxResponse.TxOutputDTO txOutput)
        {
            if (txOutput == null || txOutput.txInstanceOutputs == null)
            {
                return;
            }
            foreach (ItemTxResponse.TxInstanceOutputDTO output in txOutput.txInstanceOutputs)
            {
                foreach (ItemInstanceDTO item in output.itemsChanged ?? new ItemInstanceDTO[0])
                {
                    ItemInstanceDTO cached;
                    bool known = userItemInstanceCache.TryGetValue(item.id, out cached);
                    // A copy older than the cached one is ignored, while an equal changeNumber
                    // still applies. With 7 cached, an incoming 6 is skipped and an incoming 7 or
                    // 8 goes on.
                    if (known && cached.changeNumber > item.changeNumber)
                    {
                        continue;
                    }
                    // A destroyed copy removes the id even if it was never cached; in that case
                    // Remove does nothing.
                    if (item.isDestroyed)
                    {
                        userItemInstanceCache.Remove(item.id);
                    }
                    else if (known)
                    {
                        // The cached object stays in the dictionary and is given the new copy
                        // through its Update method instead of being replaced.
                        cached.Update(item);
                    }
                    else
                    {
                        userItemInstanceCache[item.id] = item;
                    }
                }
            }
            // Raised once per call after all outputs, even when every copy was skipped as stale.
            CacheUpdated();
        }

        void CacheUpdated()
        {
            if (OnItemTxCacheUpdated != null)
            {
                OnItemTxCacheUpdated();
            }
        }

        public List<ItemInstanceDTO> GetItemInstancesFromSlotNo(long slotId)
        {
            return userItemInstanceCache.Values.Where(x => x.itemSlot_id == slotId).ToList();
        }

        public ItemInstanceDTO GetFirstItemInstanceFromItemDefId(long itemDefId)
        {
            return userItemInstanceCache.Values.FirstOrDefault(x => x.itemDef_id == itemDefId);
        }

        public int GetItemDefQuantity(long itemDefId)
        {
            // Adds up quantity over every instance of the def; the result is 0 when there are
            // none.
            return userItemInstanceCache.Values.Where(x => x.itemDef_id == itemDefId).Sum(x => x.quantity);
        }

        public List<ItemTxParamDTO> GetItemTxParamsFromItemTxId(long itemTxId)
        {
            List<ItemTxParamDTO> list;
            // Returns a copy, so callers can change the list without touching the cache; an
            // unknown id gives an empty list.
            return itemTxParamsByItemTxId.TryGetValue(itemTxId, out list) ? new List<ItemTxParamDTO>(list) : new List<ItemTxParamDTO>();
        }

        /// <summary>
        /// What the generators of this item def have made since they were last collected (their
        /// lastSaved), as instances not yet in the cache.
        /// </summary>
        public List<ItemInstanceDTO> GetResourcesGenerated(long generatorItemDefId)
        {
            List<ItemInstanceDTO> generated = new List<ItemInstanceDTO>();
            ItemTxScheduleDefDTO scheduleDef;
            // With no schedule, or a period of zero or less, nothing is generated; this check also
            // keeps the division below from running on zero.
            if (!scheduleDefsByItemDefId.TryGetValue(generatorItemDefId, out scheduleDef) || scheduleDef.periodSeconds <= 0)
            {
                return generated;
            }
            foreach (ItemInstanceDTO generator in userItemInstanceCache.Values.Where(x => x.itemDef_id == generatorItemDefId))
            {
                // Counts whole periods since lastSaved, rounded down. 250 seconds at a 60-second
                // period gives 4; with a schedule quantity of 3, that yields one new instance of
                // 12 in the generator's slot.
                int periods = (int)(SecondsSince(generator.lastSaved) / scheduleDef.periodSeconds);
                if (periods > 0)
                {
                    generated.Add(new ItemInstanceDTO
                    {
                        itemDef_id = scheduleDef.out_ItemDef_id,
                        quantity = periods * scheduleDef.quantity,
                        itemSlot_id = generator.itemSlot_id
                    });
                }
            }
            return generated;
        }

        /// <summary>
        /// Seconds until the generator instance makes its next resources, and how many it makes.
        /// </summary>
        public void GetTimeUntilNextResource(long generatorInstanceId, out int remainingTime, out int regenAmount)
        {
            remainingTime = 0;
            regenAmount = 0;
            ItemInstanceDTO generator;
            ItemTxScheduleDefDTO scheduleDef;
            if (userItemInstanceCache.TryGetValue(generatorInstanceId, out generator)
                && scheduleDefsByItemDefId.TryGetValue(generator.itemDef_id, out scheduleDef) && scheduleDef.periodSeconds > 0)
            {
                // Time left in the current period. 250 seconds elapsed at a 60-second period
                // leaves 250 % 60 = 10, so 50 remain. At an exact multiple the result is a full
                // period, never 0; both outputs stay 0 only when the generator, its schedule or a
                // positive period is missing.
                remainingTime = scheduleDef.periodSeconds - (int)(SecondsSince(generator.lastSaved) % scheduleDef.periodSeconds);
                regenAmount = scheduleDef.quantity;
            }
        }

        double SecondsSince(DateTime serverTime)
        {
            // Server-clock now is device UTC less serverTimeDiff seconds, so a device 5 seconds
            // ahead uses UtcNow minus 5. A serverTime of Local or Unspecified kind is converted as
            // local time, and a lastSaved in the future clamps to 0.
            return Math.Max(0, (DateTime.UtcNow.AddSeconds(-serverTimeDiff) - serverTime.ToUniversalTime()).TotalSeconds);
        }

        public IServiceRequest<ItemTxResponse> RunItemTx(int itemTxId)
        {
            return CreatePostServiceRequest<RunItemTxRequest, ItemTxResponse>()
                .WithPostBody(new RunItemTxRequest { itemTx_id = itemTxId });
        }
    }
}
