/*
 * Builds every service client from one RequestFactory and adds shortcuts over the player's item
 * cache and active character. The constructor creates the clients in an order that hands each one
 * the clients it needs. Most helpers read or change ItemTxClient.userItemInstanceCache or
 * PlayerClient.activeCharacter directly in memory, without a server call.
 * BuyInventorySlotForActiveCharacter is the exception: it returns an item transaction request
 * whose success handler merges the result back into that cache. The character helpers expect the
 * login and the player, with an active character, to be loaded already.
 */
using System;
using Rules;
using online.common.services.itemtx;
using carnage.common.services.players;
using online.client;
using System.Collections.Generic;
using System.Linq;
using carnage.common.services.pvp;
using online.common.services.invitation;
using static online.common.Headers;

using common.x;

using online.client.bootstrap;
using online.client.services.accounts;
using online.client.services.eventschedule;
using online.client.services.healthcheck;
using online.client.services.invitation;
using online.client.services.iap;
using online.client.services.itemtx;
using online.client.services.leaderboards;
using online.client.services.productkey;
using online.client.services.relation;
using online.client.services.social;


using common.x.systemex;

namespace carnage.client
{
    public class CarnageClient
    {
		public readonly online.client.services.healthcheck.HealthCheckClient HealthcheckClient;
		public readonly online.client.services.accounts.IAccountsClient AccountsClient;
		public readonly online.client.services.social.ISocialClient SocialClient;
		public readonly online.client.services.leaderboards.ILeaderboardsClient LeaderboardsClient;
		public readonly online.client.services.productkey.IProductKeyClient ProductKeyClient;
		public readonly online.client.services.iap.IIapClient IapClient;
		public readonly online.client.services.relation.IRelationClient RelationClient;
		public readonly online.client.services.invitation.IInvitationClient InvitationClient;
		
        public readonly PlayerClient PlayerClient;
        public readonly FireteamClient FireteamClient;
        public readonly AdminClient AdminClient;
        public readonly CarnMatchClient MatchesClient;
        public readonly PvPClient PvpClient;
		public readonly QuestsClient QuestsClient;
		
		public readonly online.client.services.itemtx.ItemTxClient ItemTxClient;
		public readonly online.client.services.eventschedule.EventScheduleClient EventScheduleClient;
		
		
		/// <summary>
		/// Order matters here. AccountsClient is built before HealthcheckClient, InvitationClient
		/// before RelationClient, and ItemTxClient before the fireteam, quests, player and match
		/// clients. QuestsClient comes before PlayerClient, which comes before MatchesClient.
		/// HealthcheckClient comes before EventScheduleClient. Each of these is passed in as a
		/// constructor argument, so moving a line up would pass a null field.
		/// </summary>
		public CarnageClient(RequestFactory requestFactory)
		{    
			// One time provider is shared by the health check and event schedule clients, so both
			// read the same UTC clock.
			var utcTimeProvider = new global::common.x.systemex.UtcDateTimeProvider();
			
			AccountsClient = new online.client.services.accounts.AccountsClient(requestFactory);
			
			SocialClient = new online.client.services.social.SocialClient(requestFactory);

			HealthcheckClient = new online.client.services.healthcheck.HealthCheckClient(AccountsClient, utcTimeProvider, requestFactory);

			LeaderboardsClient = new online.client.services.leaderboards.LeaderboardsClient(requestFactory);

			ProductKeyClient = new online.client.services.productkey.ProductKeyClient(requestFactory);
			
			IapClient = new online.client.services.iap.IapClient(requestFactory);
			
			InvitationClient = new online.client.services.invitation.InvitationClient(requestFactory);
			
			// The "as" cast always succeeds here, because InvitationClient was just created as the
			// concrete InvitationClient type.
			RelationClient = new online.client.services.relation.RelationClient(requestFactory, InvitationClient as online.client.services.invitation.InvitationClient);
			
			ItemTxClient = new online.client.services.itemtx.ItemTxClient(requestFactory);

			AdminClient = new AdminClient(requestFactory);
			
            PvpClient = new PvPClient(requestFactory);

            FireteamClient = new FireteamClient(ItemTxClient, requestFactory);

			QuestsClient = new QuestsClient(ItemTxClient, requestFactory);

            PlayerClient = new PlayerClient(ItemTxClient, QuestsClient, requestFactory);
			
            MatchesClient = new CarnMatchClient(ItemTxClient, PlayerClient, QuestsClient, requestFactory);
			
			EventScheduleClient = new online.client.services.eventschedule.EventScheduleClient(requestFactory, utcTimeProvider, HealthcheckClient);
			
			// Each cache update triggers the pruning in OnItemTxCacheUpdated.
			ItemTxClient.OnItemTxCacheUpdated += OnItemTxCacheUpdated;
		}
		
		/// <summary>
		/// Stays null until SetPerCallAuthenticator is called.
		/// </summary>
		public Authenticator CallAuthenticator { get; private set; }
		
		public void SetPerCallAuthenticator(ExternalAuthProvider provider, string uid, string token)
		{
			CallAuthenticator = new Authenticator(provider, uid, token);
			// The same credentials are also passed on, so AccountsClient authenticates its calls
			// with them too.
			AccountsClient.SetPerCallAuthenticator(provider, uid, token);
		}
		
		/// <summary>
		/// Drops every cached instance whose key is below 10000; for example, key 9999 is removed
		/// and 10000 is kept. ToArray collects the matches first, so the cache is not changed while
		/// it is being enumerated.
		/// </summary>
		void OnItemTxCacheUpdated()
		{
			var keysToRemove = ItemTxClient.userItemInstanceCache.Where(x=>x.Key < 10000L).ToArray();
			
			foreach (var kt in keysToRemove)
			{
				ItemTxClient.userItemInstanceCache.Remove(kt.Key);
			}
		}

		/// <summary>
		/// Reads straight through loginResponse.user, so it needs a completed login.
		/// </summary>
		public string UserId { get { return AccountsClient.loginResponse.user.id; } }

		/// <summary>
		/// True only with exactly one character, level at most 1 and experience at most 0. One
		/// character at level 1 with 0 experience is new; the same character with 0.5 experience is
		/// not.
		/// </summary>
		public bool IsNewPlayer { get {
				int availableChars = PlayerClient.player.characters.Length;
				if (availableChars == 1 && ActiveCharacterLevel <= 1 && ActiveCharacterExp.CompareTo(0f) <= 0)
					return true;
				return false;
			}}
		
		/// <summary>
		/// Uses the first cached instance of the currency's item definition and returns 0 when
		/// there is none.
		/// </summary>
		public int GetCurrencyCount(GameConst.Currency currency)
		{
			var itemInstance = ItemTxClient.GetFirstItemInstanceFromItemDefId(CarnTxUtil.GetCurrencyDBID(currency));
			return itemInstance == null ? 0 : itemInstance.quantity;
		}
		
		/// <summary>
		/// Takes the quantity summed at the item definition level, adds delta and writes the total
		/// onto the first cached instance. For example, a balance of 50 with delta -70 gives -20,
		/// so it returns false and changes nothing; delta -30 writes 20. Only the local cache
		/// changes.
		/// </summary>
		bool AlterCurrencyCount(GameConst.Currency currency, int delta)
		{
			var currencyDef = CarnTxUtil.GetCurrencyDBID(currency);
			var itemDefQty = ItemTxClient.GetItemDefQuantity(CarnTxUtil.GetCurrencyDBID(currency));
			var qty = itemDefQty;
			qty += delta;
			if (qty < 0)
			{  // we require an up to date balance to grant new items				
				return false; 
			}

			ItemTxClient.GetFirstItemInstanceFromItemDefId(currencyDef).quantity = qty;

			return true;			
		}
		
		public bool GrantCurrency(GameConst.Currency currency, int amount)
		{
			return AlterCurrencyCount(currency, amount);
		}
		public bool SpendCurrency(GameConst.Currency currency, int amount)
		{					
			// The amount is negated, so SpendCurrency(c, 30) passes -30.
			return AlterCurrencyCount(currency, -1 * amount);
		}
		
        ///<summary>Active Character Convenience Accessors</summary>
        public Character ActiveCharacter { get { return PlayerClient.activeCharacter; } }
		
		/// <summary>
		/// This name is the prefix that GetCharacterInventorySize and GetItemSlotDTO hash to build
		/// definition names.
		/// </summary>
		public string ActiveCharacterName { get { return CharacterTypeUtil.GetCharacterString(PlayerClient.activeCharacter.characterType); } }
		
		public int ActiveCharacterLevel { get { return PlayerClient.activeCharacter.level; }
			set { PlayerClient.activeCharacter.level = value; }}
		
		public float ActiveCharacterExp { get { return PlayerClient.activeCharacter.experience; }
			set { PlayerClient.activeCharacter.experience = value; }}
			
		int ActiveCharacterType { get { return PlayerClient.activeCharacter.characterType; } }
		
		/// <summary>
		/// Resolves the boost by name through the rules, then looks for its instance in the active
		/// character's resource slot. Returns 0 when the character holds none.
		/// </summary>
		public int GetActiveCharacterBoostQuantity(string boostName)
		{
			var boostDesc = RulesManager.instance.GetByName<BoostDescription>(boostName);
			
			var boostInstance = GetBoostItem(boostDesc.id);
			
			return boostInstance == null ? 0 : boostInstance.quantity;
		}
		
		/// <summary>
		/// Changes the cached quantity in place, with no lower bound and no server call.
		/// </summary>
		public void AlterActiveCharacterBoostQuantity(string boostName, int delta)
		{
			var boostDesc = RulesManager.instance.GetByName<BoostDescription>(boostName);
			
			var boostInstance = GetBoostItem(boostDesc.id);
			
			boostInstance.quantity += delta;
		}
		
		public int GetActiveCharacterInventorySize()
		{
			return GetCharacterInventorySize(ActiveCharacterName);
		}
		
		public int GetCharacterInventorySize(string characterName)
		{
			// The inventory size is stored as the quantity of the item whose definition id is the
			// Jenkins96 hash of "InventorySlot_" plus the character name.
			var inventoryDefId = Jenkins96.GetHash("InventorySlot_" + characterName);
			var inventoryInstance = ItemTxClient.userItemInstanceCache.Values.FirstOrDefault(e => e.itemDef_id == inventoryDefId);
			
			return inventoryInstance == null ? 0 : inventoryInstance.quantity;
		}

		
		/// <summary>
		/// These four slot ids are worked out from the active character type on every read, so they
		/// follow a change of active character.
		/// </summary>
		public long ActiveCharacterSupplySlotId  { get { return CarnTxUtil.GetCharacterSupplySlotId(PlayerClient.activeCharacter.characterType); } }
		
		public long ActiveCharacterRewardSlotId  { get { return CarnTxUtil.GetCharacterRewardSlotId(PlayerClient.activeCharacter.characterType); } }
		
		public long ActiveCharacterInventorySlotId   { get { return CarnTxUtil.GetMainInventory(PlayerClient.activeCharacter.characterType); } }
		
		public long ActiveCharacterResourceSlotId { get { return CarnTxUtil.GetCharacterResourceSlotId(PlayerClient.activeCharacter.characterType); } }
		
		/// <summary>
		/// Matching on the resource slot as well as the boost definition keeps the same boost held
		/// by another character from being returned.
		/// </summary>
		ItemInstanceDTO GetBoostItem(int boostId)
		{
			return ItemTxClient.userItemInstanceCache.Values.FirstOrDefault(x => x.itemDef_id == CarnTxUtil.GetBoostTxId(boostId) &&
																				x.itemSlot_id == ActiveCharacterResourceSlotId);
		}		
		
		/// <summary>
		/// Returns the next free sequence in the active character's main inventory.
		/// No item is added; only the next available position is returned.
		/// </summary>
		public long GetNextSequenceForActiveCharacter()
		{
			// find all the used sequences
			var usedSequences = new XHashSet<long>(this.ItemTxClient.userItemInstanceCache.Values.Where(x => x.itemSlot_id == this.ActiveCharacterInventorySlotId).Select(x => x.itemSlotSequence));
			// Scans up from 0 for the first gap. With used sequences {0, 1, 3} the result is 2;
			// with an empty inventory it is 0.
			long currentSequence = 0;
			while (usedSequences.Contains(currentSequence))
			{
				// exit at the current sequence that is not contained in the used sequences
				currentSequence++;
			}
			
			return currentSequence;
		}
		
		/// <summary>
		/// Stores the item in the client cache
		/// </summary>
		public void AddItemToInventory(ItemInstanceDTO itemInstance)
		{	
			// Assigning through the indexer overwrites an existing entry with the same id.
			ItemTxClient.userItemInstanceCache[itemInstance.id] = itemInstance;
		}
		
		public void RemoveItemFromInventory(ItemInstanceDTO itemInstance)
		{
			ItemTxClient.userItemInstanceCache.Remove(itemInstance.id);
		}
		
		/// <summary>
		/// Uses the indexer directly, unlike the FirstOrDefault lookups elsewhere that return null.
		/// </summary>
		public ItemInstanceDTO GetItemInstanceDTOFromId(long id)
		{
			return ItemTxClient.userItemInstanceCache[id];
		}
		
		public void RemoveItemFromInventory(long itemPretendId)
		{
			ItemTxClient.userItemInstanceCache.Remove(itemPretendId);
		}
		
		public IEnumerable<StoreItem> GetActiveCharacterSupplyCacheItems()
		{
			var inventory = PlayerClient.activeCharacter.supplyCacheItems;
			
			// A null supply cache list becomes an empty sequence. Select is deferred, so items are
			// converted only as the caller enumerates them.
			return inventory != null ? inventory.Select(CarnageDTOExtensions.ToStoreItem) : new StoreItem[0];
		}
		
		public void ClearActiveCharacterSupplyCacheItems()
		{
			// Sets an empty array rather than null, so the getters and ConsumeStoreItem see zero
			// items.
			PlayerClient.activeCharacter.supplyCacheItems = new carnage.common.services.players.ItemCache.Item[0];
		}
				
		public IEnumerable<StoreItem> GetActiveCharacterStoreItems()
		{
			if (PlayerClient.activeCharacter.storeItems != null)
				return PlayerClient.activeCharacter.storeItems.Select(CarnageDTOExtensions.ToStoreItem);
			
			return new StoreItem[0];
		}
		
		public IEnumerable<StoreItem> GetActiveCharacterRewardItems()
		{
			// Lazy sequence; GetActiveCharacterRewardItemDTOs below returns the same instances as
			// a list built at call time.
			return ItemTxClient.GetItemInstancesFromSlotNo(ActiveCharacterRewardSlotId).Select(CarnageDTOExtensions.ToStoreItem);
		}
		
		public List<ItemInstanceDTO> GetActiveCharacterRewardItemDTOs()
		{
			return ItemTxClient.GetItemInstancesFromSlotNo(ActiveCharacterRewardSlotId).ToList();
		}
		
		/// <summary>
		/// Removes every entry whose definition id matches, not just one: store items [A, B, A]
		/// become [B] when A is consumed. Supply cache items are checked only when no store item
		/// matched. If neither list matches, nothing changes.
		/// </summary>
		public void ConsumeStoreItem(StoreItem storeItem)
		{
			var found = false;
			var remaining = new List<carnage.common.services.players.ItemCache.Item>();
			
			// look at store items first
			for (int pos = 0, len = PlayerClient.activeCharacter.storeItems.Length; pos < len; pos++)
			{
				var defItem = PlayerClient.activeCharacter.storeItems[pos];
				if (storeItem.ItemDefId == defItem.itemDefId)
				{
					found = true;
				}
				else
				{
					remaining.Add(defItem);
				}
			}
			
			if (found)
			{
				// store leftovers
				PlayerClient.activeCharacter.storeItems = remaining.ToArray();
				return;
			}
			
			// look at item cache items
			remaining.Clear();
			for (int pos = 0, len = PlayerClient.activeCharacter.supplyCacheItems.Length; pos < len; pos++)
			{
				var defItem = PlayerClient.activeCharacter.supplyCacheItems[pos];
				if (storeItem.ItemDefId == defItem.itemDefId)
				{
					found = true;
				}
				else
				{
					remaining.Add(defItem);
				}
			}
			
			if (found)
			{
				// store leftovers
				PlayerClient.activeCharacter.supplyCacheItems = remaining.ToArray();
				return;
			}			
		}
		
		public IEnumerable<ItemInstanceDTO> GetActiveCharacterOwnedItems()
		{
			// Inventory items come first, then equipped items; both are evaluated lazily.
			return GetActiveCharacterInventoryItems().Concat(GetActiveCharacterEquippedItems());
		}
		
		public IEnumerable<ItemInstanceDTO> GetActiveCharacterInventoryItems()
		{
			return ItemTxClient.GetItemInstancesFromSlotNo(ActiveCharacterInventorySlotId);
		}
		
		public IEnumerable<ItemInstanceDTO> GetActiveCharacterEquippedItems()
		{
			var equipSlots = CarnTxUtil.GetEquipSlotIds(ActiveCharacterType, new long[0]);
			
			return GetItemsInSlots(equipSlots);
		}
				
		public IEnumerable<ItemInstanceDTO> GetActiveCharacterUnopenedSupplyCaches()
		{
			return ItemTxClient.GetItemInstancesFromSlotNo(ActiveCharacterSupplySlotId);
		}
		
		public IEnumerable<ItemInstanceDTO> GetActiveCharacterResourceItems()
		{
			return ItemTxClient.GetItemInstancesFromSlotNo(ActiveCharacterResourceSlotId);
		}
		
		/// <summary>
		/// Full when the count reaches the size: 20 items with a size of 20 counts as full. Without
		/// an inventory slot item the size is 0, so the inventory always counts as full.
		/// </summary>
		public bool IsActiveCharacterInventoryFull()
		{
			return GetActiveCharacterInventoryItems().Count() >= GetActiveCharacterInventorySize();
		}
		
		public ItemSlotDTO GetItemSlotDTO(string slotName)
		{
			// The slot definition id is the Jenkins96 hash of the active character name, an
			// underscore and slotName.
			string slotDefName = string.Format("{0}_{1}", ActiveCharacterName, slotName);
			long slotDefId = Jenkins96.GetHash(slotDefName);
			return ItemTxClient.userItemSlotCache[slotDefId];
		}

		public IEnumerable<ItemInstanceDTO> GetActiveCharacterItemsInSlot(string slotName)
		{
			return ItemTxClient.GetItemInstancesFromSlotNo(GetItemSlotDTO(slotName).id);
		}	
		
		public IEnumerable<ItemInstanceDTO> GetItemsInSlots(XHashSet<long> slotIds)
		{
			// Instances with a null slot id are skipped before the cast to long, which would fail
			// on null.
			return ItemTxClient.userItemInstanceCache.Values.Where(x => x.itemSlot_id != null && slotIds.Contains((long)x.itemSlot_id));
		}
		
		public List<ItemInstanceDTO> GetAccountInventory()
		{
			return ItemTxClient.userItemInstanceCache.Values.Where(x => x.itemSlot_id != null && x.itemSlot_id == CarnTxUtil.GetAccountInventorySlotId()).ToList();
		}    
    
		public List<ItemInstanceDTO> GetAugmentorItems()
		{
			return ItemTxClient.userItemInstanceCache.Values.Where(x => CarnTxUtil.IsTxIdAugmentor(x.itemDef_id)).ToList();
		}        
    
		public List<ItemInstanceDTO> GetUnattachedAugmentorsOfType(string type)
		{
			List<ItemInstanceDTO> matchedAugmentors = GetAugmentorItems();    
			// Walks from the end so that RemoveAt only shifts indexes already visited. With 5
			// augmentors, removing index 4 leaves indexes 0 to 3 where they were.
			for (int i = matchedAugmentors.Count - 1; i > -1; i--)
			{
				ItemInstanceDTO item = matchedAugmentors[i];    
				Augmentor rule = RulesManager.Instance().GetByID<Augmentor>(CarnTxUtil.GetAugmentorId(matchedAugmentors[i].itemDef_id));         
				//only return augmentors that are not attached
				//only return augmentors od proper type
				if (rule.type.type == type && item.GetMetaData().augmentorMeta.attachedTo == null)
				{
					continue;
				}
				matchedAugmentors.RemoveAt(i);
			}
			return matchedAugmentors;
		}
    
    
		public int GetActiveCharacterStaminaQuantity()
		{
			
			long staminaItemDefId = CarnTxUtil.GetCharacterStaminaId(ActiveCharacterType);
			
			ItemInstanceDTO staminaItem = (from x in ItemTxClient.userItemInstanceCache.Values
				where x.itemDef_id == staminaItemDefId
				select x).FirstOrDefault();
			
			// Without a cached stamina item the result is 0, even if generated stamina is pending.
			if (staminaItem == null)
			{
				return 0;
			}
			
			List<ItemInstanceDTO> generatedItemList = ItemTxClient.GetResourcesGenerated(CarnTxUtil.GetCharacterStaminaGenId(ActiveCharacterType));	
			// Adds the stored stamina to any pending generated items of the same definition from
			// the character's stamina generator.
			int pendingStaminaTotal = staminaItem.quantity + (generatedItemList.Where(generatedItem => generatedItem.itemDef_id == staminaItem.itemDef_id).Sum(generatedItem => generatedItem.quantity));			
			
			// Capped at the tuning's initial stamina: stored 3 plus pending 4 with a cap of 5
			// gives 5.
			var result = Math.Min(GameTuningData.Get().campaignStamina.initialStamina, (int)pendingStaminaTotal);
			
			return result;
		}
    
		public int GetActiveCharacterTimeTillNextStaminaGen()
		{
			long staminaGenDefId = CarnTxUtil.GetCharacterStaminaGenId(PlayerClient.activeCharacter.characterType);
			ItemInstanceDTO staminaGenItemInstance = ItemTxClient.GetFirstItemInstanceFromItemDefId(staminaGenDefId);
			int remainingTime;
			int regenAmount;
			// Only the remaining time is used; the regeneration amount is discarded.
			ItemTxClient.GetTimeUntilNextResource(staminaGenItemInstance.id, out remainingTime, out regenAmount);
			return remainingTime;
		}
		
		public IServiceRequest<ItemTxResponse> BuyInventorySlotForActiveCharacter()
		{
			Rules.Object activeCharacterDesc = GetActiveCharacterRulesDescription();    
			
			// The action id is the Jenkins96 hash of "BuyInventory_" plus the character's rules
			// name.
			var actionId = Jenkins96.GetHash("BuyInventory_" + activeCharacterDesc.name);
			
			// On success, the transaction output is merged into the user cache, which updates the
			// inventory slot quantity read by GetCharacterInventorySize.
			return ItemTxClient.RunItemTx(actionId).WithSuccessHandler(resp => { ItemTxClient.UpdateUserCache(resp.txOutput); });
		}
		
		public Rules.Object GetActiveCharacterRulesDescription()
		{
			return RulesManager.Instance().GetByID<Rules.Object>(PlayerClient.activeCharacter.characterType);
		}
		
		public bool OwnsCharacter(Wargear characterDesc)
		{
			// Linear scan that matches a character's type against the rules id.
			foreach (Character character in PlayerClient._charactersById.Values)
			{
				if (character.characterType == characterDesc.id)
				{
					return true;
				}
			}
			return false;
		}
		
		public IEnumerable<ItemInstanceDTO> GetCharacterEquippedItems(int characterType)
		{
			var equipSlots = CarnTxUtil.GetEquipSlotIds(characterType, new long[0]);
			return GetItemsInSlots(equipSlots);
		}
		
		
		/// <summary>
		/// Returns the first owned character of that type, or null.
		/// </summary>
		public Character GetOwnedCharacter(int characterType)
		{
			foreach (Character character in PlayerClient._charactersById.Values)
			{
				if (character.characterType == characterType)
				{
					return character;
				}
			}
			return null;
		}
    }
}
