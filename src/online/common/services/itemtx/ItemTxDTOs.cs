using System;

namespace online.common.services.itemtx
{
    /// <summary>
    /// An item slot: its id (the Jenkins96 hash of its name) and the item def tags it takes.
    /// </summary>
    public class ItemSlotDTO
    {
        public long id { get; set; }
        public int[] itemDefTagsAllowed { get; set; }
    }

    /// <summary>
    /// One line of an item transaction: the item def it changes and by how much (a cost is a
    /// negative change), and the least quantity held that it needs.
    /// </summary>
    public class ItemTxParamDTO
    {
        public long itemTx_id { get; set; }
        public long in_ItemDef_id { get; set; }
        public int outChangeQuantity { get; set; }
        public int inMinQuantity { get; set; }
    }

    /// <summary>
    /// A resource generator: an instance of itemDef_id makes quantity of out_ItemDef_id every
    /// periodSeconds, counted from the generator instance's lastSaved.
    /// </summary>
    public class ItemTxScheduleDefDTO
    {
        public long itemDef_id { get; set; }
        public long out_ItemDef_id { get; set; }
        public int quantity { get; set; }
        public int periodSeconds { get; set; }
    }

    /// <summary>
    /// The item instance a transaction line takes its input from.
    /// </summary>
    public class ItemTxParamInput
    {
        public long itemInstance_id { get; set; }
    }

    /// <summary>
    /// A place in a slot.
    /// </summary>
    public class SlotTx
    {
        public long? SlotId { get; set; }
        public int SlotSequence { get; set; }
    }

    public class StartItemTxSystemRequest
    {
    }

    /// <summary>
    /// The user's item data at start: slots, transaction lines, generators and item instances.
    /// </summary>
    public class StartItemTxSystemResponse
    {
        public ItemSlotDTO[] itemSlots { get; set; }
        public ItemTxParamDTO[] itemTxParams { get; set; }
        public ItemTxScheduleDefDTO[] itemTxScheduleDefs { get; set; }
        public ItemInstanceDTO[] itemInstances { get; set; }
    }
}
