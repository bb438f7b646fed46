/*
 * Player and character records as the services send them, with helpers for character type ids,
 * codex entries, caches of items and item metadata. GetCharacterType hashes a name with Jenkins96,
 * while GetCharacterString resolves an id through the rules objects, so the two match only when
 * rules ids equal those hashes. The lookup dictionaries and isInit are public static state that
 * these methods do not read. CodexEntry equality uses only the name. ItemCache.TakeItem removes
 * items from a shared list. The admin classes are flat debug views of a character's gear, caches
 * and boosts.
 */
using System;
using common.x;
using Rules;
using online.common.services.itemtx;
using carnage.common.services.carnitemtx;
using System.Collections.Generic;
using online.common.services;

namespace carnage.common.services.players
{
	public static class CharacterTypeUtil 
	{
		public static Dictionary<string, int> characterIDLookup;
		public static Dictionary<int, string> characterStringLookup;

		public static int GetCharacterType(string name)
		{
			// The same name always yields the same int, and no table is consulted.
			return Jenkins96.GetHash(name);			
		}		
		public static string GetCharacterString(int id)
		{
			Rules.Object obj = RulesManager.Instance().GetByID<Rules.Object>(id, true);
			return obj.name;
		}
		
		public static bool isInit = false;
	}

	[Serializable]
	public class Player
	{
	    public long user_id { get; set; }
		public string PlayerName { get; set; }
		public int PremiumPlayer { get; set; }
		public CodexEntry[] Codex { get; set; }
		public StartItemTxSystemResponse itemTx { get; set; }
		public long ActiveCharacter { get; set; }

        public Character[] characters { get; set; }
	}
	
	[Serializable]
	public class Character
	{
		public long id { get;set; }
		public long user_id { get;set; }
		public int characterType { get;set; }
		
		// PROGRESSION
		public float experience { get;set; }
		public int level { get;set; }
		
		public int stamina { get;set; }
		public List<int> starRewardsClaimed { get;set; }
		
		public System.DateTime staminaRecoverTimeStamp { get;set; }
		
		public System.Nullable<DateTime> dailyRewardLastClaimed { get; set; }
		public int dailyRewardStreak { get;set; }
		public Reward[] dailyRewardItems { get;set; }
		
		public int itemSlotGroup { get;set; }
		
		/// <summary>
		/// After a match report the client replaces an entry with a matching levelID or appends a
		/// new one.
		/// </summary>
		public System.Collections.Generic.List<LevelProgress> levelProgress { get; set; }
		/// <summary>
		/// Replaced as a whole by each successful match report.
		/// </summary>
		public ItemCache.Item[] storeItems { get; set; }
		public ItemCache.Item[] supplyCacheItems { get; set; }
	}
	
	[System.Serializable]
	public class LevelProgress
	{
	    public long id { get; set; }
	    public long user_id { get; set; }
	    
		public int characterType { get; set; }
		public int levelID { get; set; }
		public List<string> missions { get; set; }
		public List<int> stars { get; set; }
		public List<string> collectibles { get; set; }
		public int rewardCollected { get; set; }
		public int levelShown { get; set; }
	}
	
    [Serializable]
    public class CodexEntry
    {
        /// <summary>
        /// Extension methods treat anything other than Locked as unlocked and only Read as viewed.
        /// </summary>
        public enum State
        {
            Locked,
            Unlocked,
            Read,
        }
        
        public string name { get; set; }
        public CodexEntry.State state { get; set; }
        
        /// <summary>
        /// Hash and equality both use only the name, so entries with one name but different states
        /// are equal; a null name throws here.
        /// </summary>
        public override int GetHashCode()
        {
            return name.GetHashCode();
        }
        
        public override bool Equals(object obj)
        {
            return obj is CodexEntry && name == (obj as CodexEntry).name;
        }
        
        public static bool operator ==(CodexEntry x, CodexEntry y)
        {
            // The casts to object stop the overloaded operator from calling itself; when either
            // side is null the two are equal only if both are null.
            if( ((object)x == null) || ((object)y == null))
            {
                return System.Object.Equals(x, y);
            }
            return x.name == y.name;
        }
        
        public static bool operator !=(CodexEntry x, CodexEntry y)
        {
            return !(x == y);
        }
        
        public override string ToString()
        {
            return name;
        }
    }

	[System.Serializable]
	public class ScoreRecord
	{
		public Int64 userid {get; set; }
		public int Score { get; set; }
		public int LevelId { get; set;}
		public int Skulls { get;set;}
	}
	
	/* Debug serializables */
	[Serializable]
	public class WargearAdmin
	{
		public string databaseId { get;set; } // Used for deletion
		public string name { get; set; }
		public string locName { get; set; }
		
		public string slot { get; set; }
		public long slotSequence { get; set; }
		
		public int rarity { get; set; }
		
		public int level { get; set; }
		public int maxLevel { get; set; }
	}
	
	[Serializable]
	public class BoostAdmin
	{
		public long boostId { get; set; }
		
		public string name { get; set; }
		public long quantity { get; set; }
	}
	
	[Serializable]
	public class CharacterAdmin
	{
		public string type { get; set; }
		public string locName { get; set; }
		public int stamina { get; set; }
		public int stars { get; set; }
		public int numUnopenedSupplyCaches { get; set; }
		
		public WargearAdmin[] wargear { get; set; }
		public WargearAdmin[] storeItems { get;set; }
		public WargearAdmin[] supplyCacheItems { get;set; }
		
		public BoostAdmin[] boosts { get;set; }
	}
	// END Debug

	[System.Serializable]
	public class HighScorePair
	{
		public HighScorePair() { }
		public HighScorePair(int pScore, string pCharacter, string pNodeKey)
		{
			nodeKey = pNodeKey;
			score = pScore;
			character = pCharacter;
		}

		public string nodeKey { get; set; }
		public int score { get; set; }
		public string character { get; set; }
	}

	public class ItemCache
	{
		public enum CacheType
		{
			Store,
			Supply
		}
		
		public class Item
		{
			public Int64 itemDefId { get; set; }
			public ItemInstanceMetadata meta { get; set; }
		}
		
		public List<Item> items { get;set; }

		/// <summary>
		/// Removes and returns the first item with the given definition id, leaving later
		/// duplicates in place, and returns null when none matches. Caching the count is sound
		/// because the method returns right after removing an item.
		/// </summary>
		public Item TakeItem(Int64 itemDefId)
		{
			for (int i = 0, iCount = items.Count; i < iCount; i++)
			{
				var curItem = items[i];
				if (curItem.itemDefId == itemDefId)
				{
					items.RemoveAt(i);
					return curItem;
				}
			}
			return null;
		}
	}
	
	[Serializable]
	public class WargearMetaData
	{
		public Nullable<Int64>[] augmentors { get; set; }
	}
	
	[Serializable]
	public class AugmentorMetaData
	{
		public Nullable<Int64> attachedTo { get; set; }
	}
	
	[Serializable]
	public class ItemInstanceMetadata
	{
		public int startLvl { get; set; }
		/// <summary>
		/// IncrementMaxLevel changes this value through a JSON round trip of the whole metadata
		/// object.
		/// </summary>
		public int maxLvl { get; set; }
		
		public WargearMetaData wargearMeta { get; set; }
		public AugmentorMetaData augmentorMeta { get; set; }
		public GameConst.Currency currencyType { get; set; }

		public ItemInstanceMetadata() { }

		/// <summary>
		/// Copies level and currency values, but wargearMeta and augmentorMeta are shared
		/// references, so changing their contents through one copy shows in the other.
		/// </summary>
		public ItemInstanceMetadata( ItemInstanceMetadata other )
		{
			this.startLvl = other.startLvl;
			this.maxLvl = other.maxLvl;
			this.currencyType = other.currencyType;
			this.wargearMeta = other.wargearMeta;
			this.augmentorMeta = other.augmentorMeta;
		}
	}
}
