/*
 * Wire types for a batched inventory update. The request holds an ordered list of commands, each
 * describing one buy, sell, upgrade, move, attach or detach. It also has flags to expand the
 * inventory or open a supply cache. Fields beyond commandType apply only to some commands, as the
 * inline tags show. The response returns the transaction output and any items a supply cache
 * yielded.
 */
using System;
using System.Collections.Generic;
using online.common;
using carnage.common.services.players;

using online.common.services.itemtx;
using UnityEngine;


namespace carnage.common.services.carnitemtx
{
	public class InventoryCommandDTO
	{
		public enum CommandType
		{
			buy,
			sell,
			upgrade,
			upgradeMaxLevel,
			move,
			attach,
			unattach
		}

		public CommandType commandType { get; set; }


		public long itemDefId { get; set; }

		
		// Belongs to who
		public long itemSlotId { get; set; }
		/// <summary>
		/// The slot id and sequence together locate the item the command acts on, and the moveTo
		/// pair gives the target position for a move.
		/// </summary>
		public long itemSlotSequence { get; set; }
		
		//options to buy/upgrade with
		public GameConst.Currency currencyType { get; set; }
		public long targetItemDefId { get; set; } // ATTACH
		
		//possible movement
		public long moveToSlotId { get; set;}
		public long moveToSlotSequence { get; set; }

		//attachindex
		public int attachIndex { get; set; } // ATTACH
		
		public Int64 itemPreviewLootLevel { get; set; } // BUY
		public Int64 itemPreviewInstanceId { get; set; } // BUY

	}
	
	[RhAuthenticated]
	[RhRoute("/carnupdateinventory", "POST")]
	[Serializable]
	public class CarnUpdateInventoryStateRequest
	{
		public List<InventoryCommandDTO> commands { get; set; }
		/// <summary>
		/// Carries an id of the supply cache to open, while OpenCache is a separate flag, so a
		/// caller sets the two independently.
		/// </summary>
		public Int64 SupplyCacheToOpen {get; set;}
		public bool ExpandInventory { get; set; }
		public bool OpenCache { get; set; }
	}

	
	[Serializable]
	public class CarnUpdateInventoryStateResponse
	{
		public ItemTxResponse.TxOutputDTO txOutput { get; set; }
		
		public ItemCache.Item[] openedSupplyCacheItems { get; set; }
	}
}
