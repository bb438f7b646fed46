using System;

namespace online.common.services.itemtx
{
	public class ItemInstanceDTO
	{
        #region Item properties

        /// <value> DB ID </value>
        public long id { get; set; }

        /// <value> ItemDef ID </value>
        public long itemDef_id { get; set; }

        /// <value> InstanceItem quantity </value>
        public int quantity { get; set; }

        /// <value> InstanceItem max quantity </value>
        public int? maxQuantity { get; set;}

        /// <value> InstanceItem level </value>
        public int level { get; set; }

        /// <value> DB ID for the slot where the item instance is attached </value>
        public long? itemSlot_id { get; set; }

        /// <value> ItemSlot sequence, when the item instance was attached </value>
        public long itemSlotSequence { get; set; }

        /// <value>
        /// Item instance meta
        /// </value>
        public string meta { get; set; }

        /// <value> set when the item is destroyed </value>
        public bool isDestroyed { get; set; }

        /// <value>
        /// Incremental number, from 0, until it's destroyed. <br/>
        /// Checks updates order.
        ///  </value>
        public int changeNumber { get; set; }

        public DateTime? expiryTime { get; set;}

        public DateTime lastSaved { get; set; }

        #endregion

        /// <summary>
        /// Overwrites every field from updateItem except isDestroyed, which keeps its current
        /// value. A null updateItem throws on the first line, before any field changes.
        /// </summary>
        public void Update(ItemInstanceDTO updateItem)
        {
            id = updateItem.id;
            itemDef_id = updateItem.itemDef_id;
            quantity = updateItem.quantity;
            maxQuantity = updateItem.maxQuantity;
            level = updateItem.level;
            itemSlot_id = updateItem.itemSlot_id;
            itemSlotSequence = updateItem.itemSlotSequence;
            meta = updateItem.meta;
            changeNumber = updateItem.changeNumber;
            expiryTime = updateItem.expiryTime;
            lastSaved = updateItem.lastSaved;
        }

        /// <summary>
        /// Copies the same fields as Update. isDestroyed is not copied, so the clone always starts
        /// with it set to false.
        /// </summary>
        public ItemInstanceDTO Clone()
        {
            ItemInstanceDTO c = new ItemInstanceDTO
            {
                id = this.id,
                itemDef_id = this.itemDef_id,
                quantity = this.quantity,
                maxQuantity = this.maxQuantity,
                level = this.level,
                itemSlot_id = this.itemSlot_id,
                itemSlotSequence = this.itemSlotSequence,
                meta = this.meta,

                changeNumber = this.changeNumber,
                expiryTime = this.expiryTime,
                lastSaved = this.lastSaved
            };
            return c;
        }
	}
}
