// Part of the stand-in for the game's server: the player, its characters and their items.
using System;
using System.Collections.Generic;
using System.Linq;
using carnage.common.services.carnitemtx;
using carnage.common.services.carnquest;
using carnage.common.services.players;
using GameConst;
using online.common.services.cms.lobby;
using online.common.services.eventschedule;
using online.common.services.invitation;
using online.common.services.itemtx;
using online.common.services.itemtx.inventory;
using online.common.services.relation;
using Rules;

namespace Server
{
    /// <summary>
    /// The player routes. A user's player is made at its first player start: the default
    /// character, a zero balance of each currency, and for each character its stamina (a
    /// generator adds one every StaminaRegenSeconds up to the tuned initial stamina), its
    /// inventory size, its boosts, its store stock and its daily rewards. Wargear a character gets
    /// lands in its reward slot (supply caches in its supply cache slot), to be claimed into the
    /// inventory. Prices are the game's own (ItemLogic) in the currency of the wargear's price.
    /// </summary>
    public partial class GameServer
    {
        const int StaminaRegenSeconds = 600;

        /// <summary>
        /// Gold per stamina point of a refill.
        /// </summary>
        const int StaminaRefillPrice = 1;

        void AddPlayerRoutes()
        {
            On<StartPlayerRequest>(StartPlayer);
            On<StartGameNewPlayerRequest>((call, req) => new StartGameNewPlayerResponse { updateMe = UpdateMe(call.user, req.updateMe) });
            On<EnterCampaignScreenRequest>(EnterCampaignScreen);
            On<ViewedCodexEntryRequest>((call, req) =>
            {
                UnlockCodex(call.user, req.entries, CodexEntry.State.Read);
                return new ViewedCodexEntryResponse();
            });
            On<UnlockCharacterRequest>(UnlockCharacter);
            On<SwitchCharacterRequest>(SwitchCharacter);
            On<CarnUpdateInventoryStateRequest>(UpdateInventory);
            On<BuyRewardRequest>(BuyReward);
            On<ClaimDailyRewardRequest>(ClaimDailyReward);
            On<RerollDailyRewardRequest>(RerollDailyReward);
            On<ReplenishStaminaRequest>((call, req) => new ReplenishStaminaResponse
            {
                txOutput = RunTx(call.user, CarnTxUtil.GetCharacterRefillStaminaTxId(call.user.Active.characterType)).Outputs()
            });
            On<CarnRedeemProductKeyRequest>((call, req) => new CarnRedeemProductKeyResponse
            {
                keyResp = RedeemProductKey(),
                txOuput = NewTx(call.user).Outputs(),
                rewards = new List<Reward>()
            });
        }

        Tx NewTx(Account user)
        {
            return new Tx(user, NextId);
        }

        static long CurrencyId(Currency currency)
        {
            return CarnTxUtil.GetCurrencyDBID(currency);
        }

        static bool IsCurrency(long itemDefId)
        {
            return Enum.GetValues(typeof(Currency)).Cast<Currency>().Any(x => CurrencyId(x) == itemDefId);
        }

        static long InventorySizeId(Character c)
        {
            return Jenkins96.GetHash("InventorySlot_" + CarnTxUtil.GetCharacterName(c.characterType));
        }

        static long BuyInventoryTxId(Character c)
        {
            return Jenkins96.GetHash("BuyInventory_" + CarnTxUtil.GetCharacterName(c.characterType));
        }

        object StartPlayer(Call call, StartPlayerRequest req)
        {
            Account user = call.user;
            if (user.player == null)
            {
                user.player = new Player { user_id = user.id, PlayerName = user.displayName ?? string.Empty, Codex = new CodexEntry[0], characters = new Character[0] };
                Tx tx = NewTx(user);
                foreach (Currency currency in Enum.GetValues(typeof(Currency)))
                {
                    if (currency != Currency.Undefined)
                    {
                        tx.Add(CurrencyId(currency), 0, CarnTxUtil.GetPlayerResourceSlotId());
                    }
                }
                user.player.ActiveCharacter = NewCharacter(user, tx, RulesManager.instance.GetByName<Rules.Object>(Globals.defaultCharacterType)).id;
            }
            foreach (Character c in user.player.characters)
            {
                CollectStamina(user, NewTx(user), c);
            }
            online.common.services.iap.StartIapSystemResponse iap = StartIap(req.startIapSystemRequest, user.Active.level);
            user.player.itemTx = new StartItemTxSystemResponse
            {
                itemSlots = Slots(user).Select(x => new ItemSlotDTO { id = x, itemDefTagsAllowed = SlotTags(user, x) }).ToArray(),
                itemTxParams = user.player.characters
                    .SelectMany(c => new long[] { BuyInventoryTxId(c), CarnTxUtil.GetCharacterRefillStaminaTxId(c.characterType) })
                    .Concat(iap.purchaseItems.Select(x => (long)x.itemTx_id))
                    .SelectMany(x => TxParams(user, x)).ToArray(),
                itemTxScheduleDefs = user.player.characters.Select(c => new ItemTxScheduleDefDTO
                {
                    itemDef_id = CarnTxUtil.GetCharacterStaminaGenId(c.characterType),
                    out_ItemDef_id = CarnTxUtil.GetCharacterStaminaId(c.characterType),
                    quantity = 1,
                    periodSeconds = StaminaRegenSeconds
                }).ToArray(),
                itemInstances = user.items.Values.ToArray()
            };
            return new StartPlayerResponse
            {
                player = user.player,
                scores = user.bestScores.Select(x => new ScoreRecord { userid = user.id, LevelId = x.Key, Score = x.Value }).ToArray(),
                pvpStatsResponse = PlayerPvPStats(user),
                activeQuests = user.quests.Values.ToArray(),
                iapSystemResponse = iap,
                startItemTxSystemResponse = user.player.itemTx,
                getInventoryResponse = new GetInventoryResponse(),
                startGiftingSystem = Gifting(user),
                getLobbiesResponse = new GetLobbiesByNameResponse(),
                relationGetResponse = new RelationGetAllResponse { relations = Relations(user, null) },
                invitationGetResponse = new InvitationGetResponse { invites = Invitations(user) },
                eventScheduleResponse = new GetEventSchedulesResponse
                {
                    // Each live event of the game data runs for a week from the server's start.
                    eventSchedules = RulesManager.instance.GetAllOfType<CarnageEventData>()
                        .Select(x => new EventScheduleDTO { name = x.name, startTime = startTime, endTime = startTime.AddDays(7) }).ToArray()
                }
            };
        }

        IEnumerable<long> Slots(Account user)
        {
            List<long> slots = new List<long>
            {
                CarnTxUtil.GetAccountInventorySlotId(), CarnTxUtil.GetPlayerResourceSlotId(), CarnTxUtil.GetPlayerRandomId(), CarnTxUtil.GetDefaultTxTempSpace()
            };
            foreach (Character c in user.player.characters)
            {
                slots.Add(CarnTxUtil.GetMainInventory(c.characterType));
                slots.AddRange(CarnTxUtil.GetCharacterEquipSlots(c.characterType));
                slots.Add(CarnTxUtil.GetCharacterRewardSlotId(c.characterType));
                slots.Add(CarnTxUtil.GetCharacterResourceSlotId(c.characterType));
                slots.Add(CarnTxUtil.GetCharacterSupplySlotId(c.characterType));
            }
            return slots;
        }

        /// <summary>
        /// The wargear tags a slot takes, as the Jenkins96 hashes the game reads: a character's
        /// equipment slot the tag named after it (its wargear's slot), its main inventory those of
        /// all its equipment slots; other slots none.
        /// </summary>
        static int[] SlotTags(Account user, long slotId)
        {
            return user.player.characters.Select(c => RulesManager.instance.GetByID<Rules.Object>(c.characterType))
                .SelectMany(desc => desc.equipmentSlotList.Where(x => slotId == CarnTxUtil.GetMainInventory(desc.id) || slotId == Jenkins96.GetHash(desc.name + "_" + x.slot)))
                .Select(x => Jenkins96.GetHash(x.slot)).Distinct().ToArray();
        }

        Character NewCharacter(Account user, Tx tx, Rules.Object desc)
        {
            int stamina = GameTuningData.Get().campaignStamina.initialStamina;
            Character c = new Character
            {
                id = NextId(),
                user_id = user.id,
                characterType = desc.id,
                level = 1,
                stamina = stamina,
                staminaRecoverTimeStamp = DateTime.UtcNow,
                starRewardsClaimed = new List<int>(),
                levelProgress = new List<LevelProgress>(),
                supplyCacheItems = new ItemCache.Item[0]
            };
            user.player.characters = user.player.characters.Concat(new[] { c }).ToArray();
            long resources = CarnTxUtil.GetCharacterResourceSlotId(desc.name);
            tx.Add(CarnTxUtil.GetCharacterStaminaId(c.characterType), stamina, resources);
            tx.Create(CarnTxUtil.GetCharacterStaminaGenId(c.characterType), 1, resources);
            InventoryTuning inventory = GameTuningData.Get().inventoryTuning;
            tx.Add(InventorySizeId(c), inventory.inventorySlotsPerPage * inventory.numberOfFreePages, resources);
            foreach (BoostDisplayData boost in desc.boostDataList)
            {
                tx.Add(CarnTxUtil.GetBoostTxId(RulesManager.instance.GetByName<BoostDescription>(boost.boost).id), 0, resources);
            }
            c.storeItems = StoreItems(c);
            c.dailyRewardItems = RollDailyRewards(c, 0);
            return c;
        }

        /// <summary>
        /// The character's store: every wargear sold for silver that fits one of its equipment
        /// slots, at the character's level.
        /// </summary>
        static ItemCache.Item[] StoreItems(Character c)
        {
            Rules.Object desc = RulesManager.instance.GetByID<Rules.Object>(c.characterType);
            return RulesManager.instance.GetAllOfType<Wargear>()
                .Where(w => w.cashprice > 0 && w.slots.Any(s => desc.equipmentSlotList.Any(e => e.slot == s.slot)))
                .Select(w => new ItemCache.Item
                {
                    itemDefId = CarnTxUtil.GetWargearTxId(w.id),
                    meta = new ItemInstanceMetadata { startLvl = c.level, maxLvl = ItemLogic.GenerateItemMaxLevel(c.level, w.rarity), currencyType = Currency.Soft }
                }).ToArray();
        }

        /// <summary>
        /// One reward per day of the tuned daily loot tables; the days before from keep theirs.
        /// </summary>
        Reward[] RollDailyRewards(Character c, int from)
        {
            List<Loot> loots = GameTuningData.Get().dailyRewardLoots;
            Reward[] rewards = new Reward[loots.Count];
            for (int i = 0; i < rewards.Length; i++)
            {
                rewards[i] = i < from ? c.dailyRewardItems[i] : Reward.Generate(loots[i], c.level, null, random).FirstOrDefault() ?? new Reward();
            }
            return rewards;
        }

        void CollectStamina(Account user, Tx tx, Character c)
        {
            ItemInstanceDTO generator = user.First(CarnTxUtil.GetCharacterStaminaGenId(c.characterType));
            int periods = (int)((DateTime.UtcNow - generator.lastSaved).TotalSeconds / StaminaRegenSeconds);
            if (periods <= 0)
            {
                return;
            }
            long staminaId = CarnTxUtil.GetCharacterStaminaId(c.characterType);
            int stamina = user.Quantity(staminaId);
            tx.Add(staminaId, Math.Max(stamina, Math.Min(GameTuningData.Get().campaignStamina.initialStamina, stamina + periods)) - stamina, CarnTxUtil.GetCharacterResourceSlotId(c.characterType));
            generator.lastSaved = generator.lastSaved.AddSeconds(periods * StaminaRegenSeconds);
            tx.Changed(generator);
        }

        void AddExperience(Character c, float experience)
        {
            Rules.Object desc = RulesManager.instance.GetByID<Rules.Object>(c.characterType);
            Graph progression = RulesManager.instance.GetByName<Graph>(Globals.progressionGraphName, false);
            c.experience += experience;
            while (c.level < GameTuningData.Get().characterMaxLevel)
            {
                float needed = desc.expLevelGraph != null ? desc.expLevelGraph.Evaluate(c.level) * (progression != null ? progression.Evaluate(c.level) : 1) : desc.expForLevel + desc.expForLevel * c.level * desc.valueLevel;
                if (needed <= 0 || c.experience < needed)
                {
                    break;
                }
                c.experience -= needed;
                c.level++;
            }
        }

        /// <summary>
        /// A wargear of the given level in the character's reward slot, or in its supply cache
        /// slot when it is a supply cache.
        /// </summary>
        ItemInstanceDTO NewWargear(Tx tx, Character c, Wargear wargear, int level)
        {
            bool supplyCache = GameTuningData.Get().supplyCacheLinks.Any(x => x.wargearName == wargear.name);
            return tx.Create(CarnTxUtil.GetWargearTxId(wargear.id), 1,
                supplyCache ? CarnTxUtil.GetCharacterSupplySlotId(c.characterType) : CarnTxUtil.GetCharacterRewardSlotId(c.characterType),
                level, new ItemInstanceMetadata
                {
                    startLvl = level,
                    maxLvl = ItemLogic.GenerateItemMaxLevel(level, wargear.rarity),
                    wargearMeta = new WargearMetaData { augmentors = new long?[wargear.augmentorSlots.Count] }
                });
        }

        /// <summary>
        /// Gives what a reward stands for (wargear waits in the reward slot, an augmentor joins the
        /// character's resources); a character it gives joins newCharacters.
        /// </summary>
        void Grant(Account user, Tx tx, Character c, Reward reward, List<Character> newCharacters)
        {
            RewardDescription desc = reward.GetRulesDescription();
            int value = (int)reward.CalculateValue();
            long resources = CarnTxUtil.GetCharacterResourceSlotId(c.characterType);
            long playerResources = CarnTxUtil.GetPlayerResourceSlotId();
            switch (reward.type)
            {
                case RewardType.WARGEAR:
                    NewWargear(tx, c, RulesManager.instance.GetByID<Wargear>(reward.id), Math.Max(1, reward.level));
                    break;
                case RewardType.SUPPLYCACHE:
                    NewWargear(tx, c, RulesManager.instance.GetByName<Wargear>(desc.reference), Math.Max(1, reward.level));
                    break;
                case RewardType.SILVER:
                    tx.Add(CurrencyId(Currency.Soft), value, playerResources);
                    break;
                case RewardType.GOLD:
                case RewardType.GOLDCLEAR:
                    tx.Add(CurrencyId(Currency.Hard), value, playerResources);
                    break;
                case RewardType.BLOODORE:
                    tx.Add(CurrencyId(Currency.Social), value, playerResources);
                    break;
                case RewardType.STAMINA:
                    tx.Add(CarnTxUtil.GetCharacterStaminaId(c.characterType), value, resources);
                    break;
                case RewardType.BOOST:
                    tx.Add(CarnTxUtil.GetBoostTxId(RulesManager.instance.GetByName<BoostDescription>(desc.reference).id), Math.Max(1, value), resources);
                    break;
                case RewardType.RESOURCE:
                    tx.Add(CarnTxUtil.GetResourceTxId(RulesManager.instance.GetByName<ResourceDesc>(desc.reference).id), Math.Max(1, value), resources);
                    break;
                case RewardType.AUGMENTOR:
                    tx.Create(CarnTxUtil.GetAugmentorTxId(RulesManager.instance.GetByName<Augmentor>(desc.reference).id), 1, resources,
                        Math.Max(1, reward.level), new ItemInstanceMetadata { augmentorMeta = new AugmentorMetaData() });
                    break;
                case RewardType.EXPERIENCE:
                    AddExperience(c, value);
                    break;
                case RewardType.CHARACTER:
                    if (user.Owned(reward.id) == null)
                    {
                        newCharacters.Add(NewCharacter(user, tx, RulesManager.instance.GetByID<Rules.Object>(reward.id)));
                    }
                    break;
            }
        }

        List<Reward> GrantLoot(Account user, Tx tx, Character c, Loot loot, int level, List<Character> newCharacters)
        {
            List<Reward> rewards = loot == null ? new List<Reward>() : Reward.Generate(loot, level, null, random);
            foreach (Reward reward in rewards)
            {
                Grant(user, tx, c, reward, newCharacters);
            }
            return rewards;
        }

        #region Item transactions

        /// <summary>
        /// What wargear sells for in the catalogs: its gold price, else its silver price, else its
        /// blood ore price, at the level; no price when it has none.
        /// </summary>
        static Price? StorePrice(Wargear wargear, int level)
        {
            Currency currency = wargear.premiumprice > 0 ? Currency.Hard : wargear.cashprice > 0 ? Currency.Soft : wargear.socialprice > 0 ? Currency.Social : Currency.Undefined;
            return currency == Currency.Undefined ? (Price?)null : ItemLogic.GenerateItemPrice(level, wargear, currency);
        }

        static ItemTxParamDTO Line(long txId, long itemDefId, int change)
        {
            return new ItemTxParamDTO { itemTx_id = txId, in_ItemDef_id = itemDefId, outChangeQuantity = change, inMinQuantity = Math.Max(0, -change) };
        }

        /// <summary>
        /// The lines of an item transaction the user can run: buying a page of inventory
        /// (BuyInventory_&lt;character&gt;), refilling stamina (Stamina_Refill_&lt;character&gt;), or
        /// buying priced wargear (its id).
        /// </summary>
        List<ItemTxParamDTO> TxParams(Account user, long txId)
        {
            GameTuningData tuning = GameTuningData.Get();
            List<ItemTxParamDTO> lines = new List<ItemTxParamDTO>();
            foreach (Character c in user.player.characters)
            {
                if (txId == BuyInventoryTxId(c))
                {
                    Currency currency = (Currency)Enum.Parse(typeof(Currency), tuning.inventoryTuning.additionalSlotCurrencyType);
                    lines.Add(Line(txId, CurrencyId(currency), -ItemLogic.GetInventoryExpansionCost(user.Quantity(InventorySizeId(c)))));
                    lines.Add(Line(txId, InventorySizeId(c), tuning.inventoryTuning.inventorySlotsPerPage));
                }
                if (txId == CarnTxUtil.GetCharacterRefillStaminaTxId(c.characterType))
                {
                    long staminaId = CarnTxUtil.GetCharacterStaminaId(c.characterType);
                    int missing = Math.Max(0, tuning.campaignStamina.initialStamina - user.Quantity(staminaId));
                    lines.Add(Line(txId, CurrencyId(Currency.Hard), -missing * StaminaRefillPrice));
                    lines.Add(Line(txId, staminaId, missing));
                }
            }
            Wargear wargear = txId == (int)txId ? RulesManager.instance.GetByID<Wargear>(txId, false) : null;
            Price? price = wargear == null ? null : StorePrice(wargear, user.Active.level);
            if (price.HasValue)
            {
                lines.Add(Line(txId, CurrencyId(price.Value.Currency), -price.Value.Amount));
                lines.Add(Line(txId, CarnTxUtil.GetWargearTxId(wargear.id), 1));
            }
            return lines;
        }

        /// <summary>
        /// Runs an item transaction's lines, all or none: refused when it has none or the user
        /// holds too little of what it takes.
        /// </summary>
        Tx RunTx(Account user, long txId)
        {
            Tx tx = NewTx(user);
            List<ItemTxParamDTO> lines = TxParams(user, txId);
            if (lines.Count == 0 || lines.Any(x => user.Quantity(x.in_ItemDef_id) < x.inMinQuantity))
            {
                tx.refused = true;
                return tx;
            }
            Character c = user.Active;
            foreach (ItemTxParamDTO line in lines)
            {
                if (CarnTxUtil.IsTxIdWargear(line.in_ItemDef_id))
                {
                    NewWargear(tx, c, RulesManager.instance.GetByID<Wargear>(CarnTxUtil.GetWargearId(line.in_ItemDef_id)), c.level);
                }
                else
                {
                    tx.Add(line.in_ItemDef_id, line.outChangeQuantity, IsCurrency(line.in_ItemDef_id) ? CarnTxUtil.GetPlayerResourceSlotId() : CarnTxUtil.GetCharacterResourceSlotId(c.characterType));
                }
            }
            return tx;
        }

        object BuyReward(Call call, BuyRewardRequest req)
        {
            Wargear wargear = RulesManager.instance.GetByID<Wargear>(req.itemDescriptionId, false);
            Tx tx = wargear == null ? NewTx(call.user) : RunTx(call.user, req.itemDescriptionId);
            bool bought = wargear != null && !tx.refused;
            return new BuyRewardResponse
            {
                txOutput = tx.Outputs(),
                rewards = bought ? new[] { new Reward(RewardType.WARGEAR, req.itemDescriptionId, call.user.Active.level) } : new Reward[0],
                errorMessage = bought ? null : "not for sale, or not enough currency"
            };
        }

        /// <summary>
        /// Whether one more item fits the slot: a main inventory holds as many items as its
        /// character's inventory size; other slots have no limit.
        /// </summary>
        static bool HasRoom(Account user, long slotId)
        {
            long sizeId = CarnTxUtil.GetConstrainingItemDefIdForSlot(slotId);
            return sizeId == -1 || user.InSlot(slotId).Count() < user.Quantity(sizeId);
        }

        #endregion

        #region Inventory

        /// <summary>
        /// Each command is one transaction, run in order; then the inventory expansion and the
        /// supply cache opening, if asked for.
        /// </summary>
        object UpdateInventory(Call call, CarnUpdateInventoryStateRequest req)
        {
            Account user = call.user;
            Character c = user.Active;
            List<Tx> txs = new List<Tx>();
            HashSet<long> moved = new HashSet<long>();
            foreach (InventoryCommandDTO command in req.commands ?? new List<InventoryCommandDTO>())
            {
                Tx tx = NewTx(user);
                tx.refused = !RunCommand(user, c, tx, command, moved);
                txs.Add(tx);
            }
            if (req.ExpandInventory)
            {
                txs.Add(RunTx(user, BuyInventoryTxId(c)));
            }
            if (req.SupplyCacheToOpen != 0)
            {
                txs.Add(OpenSupplyCache(user, c, req.SupplyCacheToOpen));
            }
            return new CarnUpdateInventoryStateResponse { txOutput = Tx.Output(txs), openedSupplyCacheItems = c.supplyCacheItems };
        }

        /// <summary>
        /// The item the command names: its def, slot and place; of two there, the one moved there
        /// earlier in this request (the other is the one it displaced).
        /// </summary>
        static ItemInstanceDTO Find(Account user, long itemDefId, long slotId, long sequence, HashSet<long> moved)
        {
            return user.items.Values.Where(x => x.itemDef_id == itemDefId && x.itemSlot_id == slotId && x.itemSlotSequence == sequence).OrderBy(x => !moved.Contains(x.id)).FirstOrDefault();
        }

        /// <summary>
        /// Checks what the command needs first, then changes the items; false when refused.
        /// </summary>
        bool RunCommand(Account user, Character c, Tx tx, InventoryCommandDTO command, HashSet<long> moved)
        {
            long playerResources = CarnTxUtil.GetPlayerResourceSlotId();
            ItemInstanceDTO item;
            if (command.commandType == InventoryCommandDTO.CommandType.sell && user.items.TryGetValue(command.itemPreviewInstanceId, out item))
            {
                // found by the instance id the client showed
            }
            else
            {
                item = Find(user, command.itemDefId, command.itemSlotId, command.itemSlotSequence, moved);
            }
            Wargear wargear = CarnTxUtil.IsTxIdWargear(command.itemDefId) ? RulesManager.instance.GetByID<Wargear>(CarnTxUtil.GetWargearId(command.itemDefId), false) : null;
            switch (command.commandType)
            {
                case InventoryCommandDTO.CommandType.buy:
                    ItemCache.Item offer = c.supplyCacheItems.FirstOrDefault(x => x.itemDefId == command.itemDefId);
                    bool fromSupplyCache = offer != null;
                    offer = offer ?? c.storeItems.FirstOrDefault(x => x.itemDefId == command.itemDefId);
                    if (offer == null || wargear == null || command.itemSlotId != CarnTxUtil.GetMainInventory(c.characterType) || !HasRoom(user, command.itemSlotId))
                    {
                        return false;
                    }
                    if (!fromSupplyCache && !tx.Add(CurrencyId(command.currencyType), -ItemLogic.GenerateItemPrice(offer.meta.startLvl, wargear, command.currencyType).Amount, playerResources))
                    {
                        return false;
                    }
                    ItemInstanceDTO bought = NewWargear(tx, c, wargear, offer.meta.startLvl);
                    bought.itemSlotSequence = user.InSlot(command.itemSlotId).Any(x => x.itemSlotSequence == command.itemSlotSequence) ? user.FreeSequence(command.itemSlotId) : command.itemSlotSequence;
                    bought.itemSlot_id = command.itemSlotId;
                    if (fromSupplyCache)
                    {
                        c.supplyCacheItems = c.supplyCacheItems.Where(x => x != offer).ToArray();
                    }
                    else
                    {
                        c.storeItems = c.storeItems.Where(x => x != offer).ToArray();
                    }
                    return true;
                case InventoryCommandDTO.CommandType.sell:
                    if (item == null || wargear == null)
                    {
                        return false;
                    }
                    tx.Destroy(item);
                    return tx.Add(CurrencyId(Currency.Soft), ItemLogic.GenerateItemSellPrice(item.level, Currency.Soft, wargear), playerResources);
                case InventoryCommandDTO.CommandType.upgrade:
                    int price;
                    if (item != null && wargear != null && item.level < item.GetMetaData().maxLvl)
                    {
                        price = command.currencyType == Currency.Hard
                            ? ItemLogic.GenerateUpgradePremiumPrice(item.level, item.level + 1, wargear).Amount
                            : ItemLogic.GenerateItemUpgradePrice(item.level, command.currencyType, wargear);
                    }
                    else if (item != null && CarnTxUtil.IsTxIdAugmentor(command.itemDefId))
                    {
                        price = ItemLogic.GenerateAugmentorUpgradePrice(item.level, RulesManager.instance.GetByID<Augmentor>(CarnTxUtil.GetAugmentorId(command.itemDefId)));
                    }
                    else
                    {
                        return false;
                    }
                    if (!tx.Add(CurrencyId(command.currencyType), -price, playerResources))
                    {
                        return false;
                    }
                    item.level++;
                    tx.Changed(item);
                    return true;
                case InventoryCommandDTO.CommandType.upgradeMaxLevel:
                    if (item == null || wargear == null)
                    {
                        return false;
                    }
                    ItemInstanceMetadata meta = item.GetMetaData();
                    Price cost = command.currencyType == Currency.Hard
                        ? ItemLogic.GenerateUpgradePremiumPrice(item.level, item.level, wargear)
                        : ItemLogic.GenerateUpgradeMaxItemLevelPrice(item.level, meta.maxLvl);
                    if (!tx.Add(CurrencyId(cost.Currency), -cost.Amount, playerResources))
                    {
                        return false;
                    }
                    meta.maxLvl++;
                    item.SetMetaData(meta);
                    tx.Changed(item);
                    return true;
                case InventoryCommandDTO.CommandType.move:
                    if (item == null || !Slots(user).Contains(command.moveToSlotId) || (item.itemSlot_id != command.moveToSlotId && !HasRoom(user, command.moveToSlotId)) || !Fits(c, wargear, command.moveToSlotId))
                    {
                        return false;
                    }
                    item.itemSlot_id = command.moveToSlotId;
                    item.itemSlotSequence = command.moveToSlotSequence;
                    moved.Add(item.id);
                    tx.Changed(item);
                    return true;
                case InventoryCommandDTO.CommandType.attach:
                case InventoryCommandDTO.CommandType.unattach:
                    ItemInstanceDTO target = Find(user, command.targetItemDefId, command.moveToSlotId, command.moveToSlotSequence, moved);
                    if (item == null || target == null || !CarnTxUtil.IsTxIdAugmentor(item.itemDef_id) || command.attachIndex < 0)
                    {
                        return false;
                    }
                    bool attach = command.commandType == InventoryCommandDTO.CommandType.attach;
                    ItemInstanceMetadata targetMeta = target.GetMetaData();
                    ItemInstanceMetadata augmentorMeta = item.GetMetaData();
                    if (targetMeta.wargearMeta == null || augmentorMeta.augmentorMeta == null)
                    {
                        return false;
                    }
                    List<long?> sockets = (targetMeta.wargearMeta.augmentors ?? new long?[0]).ToList();
                    while (sockets.Count <= command.attachIndex)
                    {
                        sockets.Add(null);
                    }
                    sockets[command.attachIndex] = attach ? item.id : (long?)null;
                    targetMeta.wargearMeta.augmentors = sockets.ToArray();
                    augmentorMeta.augmentorMeta.attachedTo = attach ? target.id : (long?)null;
                    target.SetMetaData(targetMeta);
                    item.SetMetaData(augmentorMeta);
                    tx.Changed(target);
                    tx.Changed(item);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only wargear of an equipment slot's kind goes into the character's slot of that kind.
        /// </summary>
        static bool Fits(Character c, Wargear wargear, long slotId)
        {
            string name = CarnTxUtil.GetCharacterName(c.characterType);
            bool equipSlot = CarnTxUtil.GetCharacterEquipSlots(c.characterType).Contains(slotId);
            return !equipSlot || (wargear != null && wargear.slots.Any(x => Jenkins96.GetHash(name + "_" + x.slot) == slotId));
        }

        /// <summary>
        /// Opens one of the character's supply caches: what its loot gives of wargear becomes the
        /// character's supply cache items (the last cache's go), free to take into the inventory;
        /// anything else is given at once.
        /// </summary>
        Tx OpenSupplyCache(Account user, Character c, long instanceId)
        {
            Tx tx = NewTx(user);
            ItemInstanceDTO cache;
            if (!user.items.TryGetValue(instanceId, out cache) || cache.itemSlot_id != CarnTxUtil.GetCharacterSupplySlotId(c.characterType))
            {
                tx.refused = true;
                return tx;
            }
            tx.Destroy(cache);
            Wargear wargear = RulesManager.instance.GetByID<Wargear>(CarnTxUtil.GetWargearId(cache.itemDef_id));
            List<ItemCache.Item> found = new List<ItemCache.Item>();
            foreach (Reward reward in wargear.lootOnDestruction == null ? new List<Reward>() : Reward.Generate(wargear.lootOnDestruction, cache.level, null, random))
            {
                if (reward.type == RewardType.WARGEAR)
                {
                    int level = Math.Max(1, reward.level);
                    found.Add(new ItemCache.Item
                    {
                        itemDefId = CarnTxUtil.GetWargearTxId(reward.id),
                        meta = new ItemInstanceMetadata { startLvl = level, maxLvl = ItemLogic.GenerateItemMaxLevel(level, RulesManager.instance.GetByID<Wargear>(reward.id).rarity), currencyType = Currency.FreeSoft }
                    });
                }
                else
                {
                    Grant(user, tx, c, reward, new List<Character>());
                }
            }
            c.supplyCacheItems = found.ToArray();
            return tx;
        }

        #endregion

        #region Daily rewards

        /// <summary>
        /// A character claims the day of its streak once the tuned time has passed since its last
        /// claim; after the last day the streak starts over with new rewards.
        /// </summary>
        object ClaimDailyReward(Call call, ClaimDailyRewardRequest req)
        {
            Account user = call.user;
            Character c = user.Owned(req.characterType);
            Tx tx = NewTx(user);
            if (c == null)
            {
                return new ClaimDailyRewardResponse { result = ClaimDailyRewardResult.Failure, txOutput = tx.Outputs() };
            }
            if (c.dailyRewardLastClaimed.HasValue && (DateTime.UtcNow - c.dailyRewardLastClaimed.Value).TotalSeconds < GameTuningData.Get().dailyRewardSecondsBetweenClaims)
            {
                return new ClaimDailyRewardResponse { character = c, result = ClaimDailyRewardResult.Failure_CannotClaimDailyRewardYet, txOutput = tx.Outputs() };
            }
            if (c.dailyRewardStreak >= c.dailyRewardItems.Length)
            {
                c.dailyRewardStreak = 0;
                c.dailyRewardItems = RollDailyRewards(c, 0);
            }
            Reward reward = c.dailyRewardItems[c.dailyRewardStreak];
            Grant(user, tx, c, reward, new List<Character>());
            c.dailyRewardStreak++;
            c.dailyRewardLastClaimed = DateTime.UtcNow;
            return new ClaimDailyRewardResponse { character = c, reward = reward, txOutput = tx.Outputs(), result = ClaimDailyRewardResult.Success };
        }

        /// <summary>
        /// Rolls the days not yet claimed again, for a free re-roll if the user holds one, else for
        /// the tuned price in gold.
        /// </summary>
        object RerollDailyReward(Call call, RerollDailyRewardRequest req)
        {
            Account user = call.user;
            Character c = user.Owned(req.characterType);
            Tx tx = NewTx(user);
            if (c == null)
            {
                return new RerollDailyRewardResponse { result = RerollDailyRewardResult.Failure, txOutput = tx.Outputs() };
            }
            bool paid = user.Quantity(CurrencyId(Currency.DailyReroll)) > 0
                ? tx.Add(CurrencyId(Currency.DailyReroll), -1, CarnTxUtil.GetPlayerResourceSlotId())
                : tx.Add(CurrencyId(Currency.Hard), -GameTuningData.Get().dailyRewardRerollCost, CarnTxUtil.GetPlayerResourceSlotId());
            if (paid)
            {
                c.dailyRewardItems = RollDailyRewards(c, c.dailyRewardStreak);
            }
            return new RerollDailyRewardResponse { character = c, txOutput = tx.Outputs(), result = paid ? RerollDailyRewardResult.Success : RerollDailyRewardResult.Failure_TxError };
        }

        #endregion

        #region Campaign screen, codex and characters

        object EnterCampaignScreen(Call call, EnterCampaignScreenRequest req)
        {
            Account user = call.user;
            Character c = user.Active;
            Tx tx = NewTx(user);
            CollectStarRewardsResponse stars = new CollectStarRewardsResponse { rewards = new List<Reward>(), characterType = c.characterType, claimedRewards = c.starRewardsClaimed };
            List<Character> newCharacters = new List<Character>();
            int total = c.levelProgress.Sum(x => x.totalLevelStars());
            foreach (Rules.StarRewards.StarReward star in GameTuningData.Get().starRewards.rewardList.Where(x => x.stars <= total && !c.starRewardsClaimed.Contains(x.id)))
            {
                c.starRewardsClaimed.Add(star.id);
                stars.rewards.AddRange(GrantLoot(user, tx, c, RulesManager.instance.GetByName<Loot>(star.loot, false), c.level, newCharacters));
                stars.newRewards = true;
            }
            stars.txOuput = tx.Outputs();
            stars.newCharacters = newCharacters.ToArray();
            stars.activeQuest = CurrentQuest(user, c);
            return new EnterCampaignScreenResponse
            {
                updateMe = UpdateMe(user, req.updateMe),
                unlockCodex = req.unlockCodex == null ? null : UnlockCodex(user, req.unlockCodex.entries, CodexEntry.State.Unlocked),
                starRewards = stars
            };
        }

        /// <summary>
        /// Raises the named codex entries to the state (an entry never goes back).
        /// </summary>
        static UnlockCodexEntryResponse UnlockCodex(Account user, string[] entries, CodexEntry.State state)
        {
            List<CodexEntry> codex = user.player.Codex.ToList();
            foreach (string name in entries ?? new string[0])
            {
                CodexEntry entry = codex.FirstOrDefault(x => x.name == name);
                if (entry == null)
                {
                    codex.Add(entry = new CodexEntry { name = name, state = CodexEntry.State.Locked });
                }
                if (entry.state < state)
                {
                    entry.state = state;
                }
            }
            user.player.Codex = codex.ToArray();
            return new UnlockCodexEntryResponse();
        }

        /// <summary>
        /// A character sold for gold (its wargear tagged characterPurchase) joins the player.
        /// </summary>
        object UnlockCharacter(Call call, UnlockCharacterRequest req)
        {
            Account user = call.user;
            Wargear wargear = RulesManager.instance.GetByID<Wargear>(req.characterType, false);
            Rules.Object desc = RulesManager.instance.GetByID<Rules.Object>(req.characterType, false);
            Tx tx = NewTx(user);
            if (wargear == null || desc == null || !wargear.tags.Contains("characterPurchase") || user.Owned(req.characterType) != null
                || !tx.Add(CurrencyId(Currency.Hard), -wargear.premiumprice, CarnTxUtil.GetPlayerResourceSlotId()))
            {
                return new UnlockCharacterResponse { successful = false };
            }
            Character c = NewCharacter(user, tx, desc);
            return new UnlockCharacterResponse { successful = true, newCharacter = c, itemTx = tx.Outputs(), characterPvPStat = CharacterPvPStats(user, c) };
        }

        object SwitchCharacter(Call call, SwitchCharacterRequest req)
        {
            Account user = call.user;
            Character c = user.Owned(req.characterType) ?? user.Active;
            user.player.ActiveCharacter = c.id;
            CarnTimedQuestDTO quest;
            user.quests.TryGetValue(c.id, out quest);
            return new SwitchCharacterResponse { activeCharacter = c, characterQuest = quest };
        }

        #endregion
    }
}
