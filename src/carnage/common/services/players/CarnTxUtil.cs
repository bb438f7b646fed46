/*
 * Builds the 64-bit ids used by item transactions and inventories. Typed item ids put a kind tag
 * in the upper 32 bits and the rules id in the lower 32, and each kind has a builder, a test and
 * an extractor. Slot and named ids are Jenkins96 hashes of character names joined with fixed
 * prefixes or suffixes. The static constructor reads game tuning data and RulesManager once to
 * build two lookups, so that data must be loaded before any member here is first touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rules;
using Object = Rules.Object;


namespace carnage.common.services.players
{
    public static class CarnTxUtil
    {
        /// <summary>
        /// Supply cache tiers. Tuning data gives the tier as an integer that is cast to this enum,
        /// so reordering members changes which tier each stored number means.
        /// </summary>
        public enum SupplyCacheType
        {
            mission,
            crude,
            superior,
            rare,
            epic,
            master,
            bloodOre
        }


        /// <summary>
        /// Maps a wargear name to its supply cache tier. When tuning data lists a name more than
        /// once, the first link wins.
        /// </summary>
        static Dictionary<string, SupplyCacheType> supplyCacheLookupFromWargearName;
        /// <summary>
        /// Maps the hash of a character's main inventory slot to the hash of "InventorySlot_" plus
        /// that character's wargear name.
        /// </summary>
        static Dictionary<long, long> mainInventorySlotToConstraintDef;
        
        
        /// <summary>
        /// Runs once, before the first use of any member, and fills both lookups. An exception here
        /// makes every later access to the class fail.
        /// </summary>
        static CarnTxUtil()
        {
            supplyCacheLookupFromWargearName = new Dictionary<string, SupplyCacheType>();
            mainInventorySlotToConstraintDef = new Dictionary<long, long>();

            List<SupplyCacheTypeLink> typeLinks = Rules.GameTuningData.Get().supplyCacheLinks;
            for (int i = 0, imax = typeLinks.Count; i < imax; ++i)
            {
                SupplyCacheTypeLink supplyCacheTypeLink = typeLinks[i];
                if (!supplyCacheLookupFromWargearName.ContainsKey(supplyCacheTypeLink.wargearName))
                {
                    // The tuning integer is cast straight to the enum, so 2 becomes superior and 6
                    // becomes bloodOre.
                    supplyCacheLookupFromWargearName.Add(supplyCacheTypeLink.wargearName, (SupplyCacheType) supplyCacheTypeLink.type);
                }
                else
                {
                    // A duplicate name is reported through the game error callback and skipped.
                    // The first entry stays and loading goes on.
                    RulesManager.Instance().GameCallbacks.Error("GetSupplyCacheFromWargearName found BAD GAMETUNING DATA - one wargear cannot have more than one ID: " + supplyCacheTypeLink.wargearName);
                }
            }

            //Populate MainInventory constraint data
            List<Wargear> wargearListOfCharacters = RulesManager.Instance().GetAllOfType<Wargear>().Where(x => x.tags.Contains("characterPurchase") || x.tags.Contains("characterRewardOnly")).ToList();
            foreach (Wargear wargear in wargearListOfCharacters)
            {
                int invnetorySlot = GetMainInventory(wargear.id);
                // The indexer assigns instead of calling Add, so two characters that hash to the
                // same inventory slot keep the later one and do not throw.
                mainInventorySlotToConstraintDef[invnetorySlot] = Jenkins96.GetHash("InventorySlot_" + wargear.name);
            }
        }

        /// <summary>
        /// Character definitions share the wargear id range, so a character's def id is its type
        /// packed with tag 1000.
        /// </summary>
        public static long GetCharacterDef(int characterType)
        {
            return GetWargearTxId(characterType);
        }
        
        /// <summary>
        /// Returns the int hash of the wargear's name plus "_Inventory". The constructor widens it
        /// to long when it uses it as a lookup key.
        /// </summary>
        public static int GetMainInventory(int characterType)
        {
            string name = RulesManager.instance.GetByID<Wargear>(characterType).name;
            return Rules.Jenkins96.GetHash(name + "_Inventory");
        }
        
        /// <summary>
        /// Hashes character name + "_" + slot for each wargear slot only, then drops any excluded
        /// ids. For example, with wargear slots A and B and exclude holding hash(name_B), only
        /// hash(name_A) is left. Exclude ids that are not in the set, or an empty exclude, change
        /// nothing.
        /// </summary>
        public static global::common.x.XHashSet<long> GetEquipSlotIds(int characterType, params long[] exclude)
        {
            global::common.x.XHashSet<long> ret = new global::common.x.XHashSet<long>();
            Object character = RulesManager.Instance().GetByID<Object>(characterType);

            for (int i = 0, imax = character.equipmentSlotList.Count; i < imax; ++i)
            {
                EquipmentSlot equipmentSlot = character.equipmentSlotList[i];
                if (equipmentSlot.isWargearSlot)
                {
                    ret.Add(Jenkins96.GetHash(character.name + "_" + equipmentSlot.slot));
                }
            }

            foreach (long slot in exclude)
            {
                if (ret.Contains(slot))
                {
                    ret.Remove(slot);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns -1 when slotId is null or is not a main inventory slot found by the constructor.
        /// </summary>
        public static long GetConstrainingItemDefIdForSlot(long? slotId)
        {
            long constraintDefId;
            if (slotId.HasValue && mainInventorySlotToConstraintDef.TryGetValue((long)slotId.Value, out constraintDefId))
            {
                return constraintDefId;
            }
            //Constrain to nothing. E.g. temp spaces.
            return -1;
        }

        /// <summary>
        /// Shifting 1000 left by 32 gives 4294967296000, and the id is added as an unsigned value
        /// so it fills only the lower 32 bits. Id 5 gives 4294967296005. Id -1 becomes 0xFFFFFFFF,
        /// which keeps the tag intact, and GetWargearId turns it back into -1.
        /// </summary>
        public static long GetWargearTxId(int wargearId)
        {
            long wargearIdNumber = 1000L;
            wargearIdNumber = wargearIdNumber << 32;
            return wargearIdNumber + (long) ((uint) wargearId);
        }

        public static bool IsTxIdWargear(long itemTxId)
        {
            // Only the tag is checked. Any lower 32 bits pass, and ids that were never registered
            // are not rejected.
            long wargearIdNumber = itemTxId >> 32;
            return wargearIdNumber == 1000;
        }

        public static bool IsTxIdCharacter(long itemTxId)
        {
            if (!IsTxIdWargear(itemTxId))
            {
                return false;
            }
            // A tx id counts as a character when it has the wargear tag and its lower 32 bits
            // resolve through GetByID<Object> to a non-null object.
            return RulesManager.instance.GetByID<Object>(GetWargearId(itemTxId)) != null;
        }

        public static int GetWargearId(long itemTxId)
        {
            if (!IsTxIdWargear(itemTxId))
            {
                throw new Exception(string.Format("GetWargearId received an itemTxId that was not Wargear, itemTxId was: {0}", itemTxId));
            }
            // The mask keeps the lower 32 bits, and the cast to int restores negative ids that
            // were stored as uint.
            int id = (int) ((0X00000000FFFFFFFFL) & itemTxId);
            return id;
        }
        

        /// <summary>
        /// Same layout as wargear ids, with tag 1001 for boosts.
        /// </summary>
        public static long GetBoostTxId(int boostId)
        {
            long boostIdNumber = 1001L;
            boostIdNumber = boostIdNumber << 32;
            return boostIdNumber + (long) ((uint) boostId);
        }

        public static bool IsTxIdBoost(long itemTxId)
        {
            long boostIdNumber = itemTxId >> 32;
            return boostIdNumber == 1001;
        }

        /// <summary>
        /// Throws for any tx id whose upper 32 bits are not 1001.
        /// </summary>
        public static int GetBoostId(long itemTxId)
        {
            if (!IsTxIdBoost(itemTxId))
            {
                throw new Exception(string.Format("GetBoostId received an itemTxId that was not Wargear, itemTxId was: {0}", itemTxId));
            }
            int id = (int) ((0X00000000FFFFFFFFL) & itemTxId);
            return id;
        }

        
        /// <summary>
        /// Same layout, with tag 1002 for augmentors. GetAugmentorId throws for any other tag.
        /// </summary>
        public static long GetAugmentorTxId(int augmentId)
        {
            long augmentIdNumber = 1002L;
            augmentIdNumber = augmentIdNumber << 32;
            return augmentIdNumber + (long) ((uint) augmentId);
        }
        
        public static bool IsTxIdAugmentor(long itemTxId)
        {
            long augmentIdNumber = itemTxId >> 32;
            return augmentIdNumber == 1002;
        }

        public static int GetAugmentorId(long itemTxId)
        {
            if (!IsTxIdAugmentor(itemTxId))
            {
                throw new Exception(string.Format("GetAugmentorId received an itemTxId that was not Wargear, itemTxId was: {0}", itemTxId));
            }
            int id = (int) ((0X00000000FFFFFFFFL) & itemTxId);
            return id;
        }


        /// <summary>
        /// Same layout, with tag 1003 for resources. GetResourceId throws for any other tag.
        /// </summary>
        public static long GetResourceTxId(int resourceId)
        {
            long augmentIdNumber = 1003L;
            augmentIdNumber = augmentIdNumber << 32;
            return augmentIdNumber + (long) ((uint) resourceId);
        }
        
        public static bool IsTxIdResource(long itemTxId)
        {
            long augmentIdNumber = itemTxId >> 32;
            return augmentIdNumber == 1003;
        }

        public static int GetResourceId(long itemTxId)
        {
            if (!IsTxIdResource(itemTxId))
            {
                throw new Exception(string.Format("GetResourceId received an itemTxId that was not Wargear, itemTxId was: {0}", itemTxId));
            }
            int id = (int) ((0X00000000FFFFFFFFL) & itemTxId);
            return id;
        }

        /// <summary>
        /// This and the next two methods hash fixed names, so every player gets the same slot ids
        /// and they never change between calls.
        /// </summary>
        public static long GetPlayerRandomId()
        {
            return Rules.Jenkins96.GetHash("Player_DeterministicRandom");
        }

        public static long GetPlayerResourceSlotId()
        {
            return Rules.Jenkins96.GetHash("Player_Resources");
        }

        public static long GetAccountInventorySlotId()
        {
            return Rules.Jenkins96.GetHash("AccountInventory");
        }

        
        /// <summary>
        /// This method and the ones below hash a fixed prefix or suffix with the character's rules
        /// name. Renaming a character in rules data changes all of its ids, and it no longer
        /// matches data stored under the old ids.
        /// </summary>
        public static long GetCharacterStaminaId(int characterType)
        {
            return Rules.Jenkins96.GetHash("Stamina_" + GetCharacterName(characterType));
        }

        public static long GetCharacterStaminaGenId(int characterType)
        {
            return Rules.Jenkins96.GetHash("StaminaGen_" + GetCharacterName(characterType));
        }

        public static long GetCharacterLevelUpTxId(int characterType)
        {
            return Rules.Jenkins96.GetHash("LevelUp_" + GetCharacterName(characterType));
        }

        public static long GetCharacterRefillStaminaTxId(int characterType)
        {
            return Rules.Jenkins96.GetHash("Stamina_Refill_" + GetCharacterName(characterType));
        }

        public static long GetCharacterRewardSlotId(int characterType)
        {
            return Rules.Jenkins96.GetHash(GetCharacterName(characterType) + "_RewardItem");
        }

        public static long GetCharacterResourceSlotId(int characterType)
        {
            return Rules.Jenkins96.GetHash(GetCharacterName(characterType) + "_Resource");
        }

        /// <summary>
        /// Gives the same value as the int overload when it is passed that character's name.
        /// </summary>
        public static long GetCharacterResourceSlotId(string characterName)
        {
            return Rules.Jenkins96.GetHash(characterName + "_Resource");
        }

        public static long GetCharacterSupplySlotId(int characterType)
        {
            return Rules.Jenkins96.GetHash(GetCharacterName(characterType) + "_SupplyCache");
        }

        /// <summary>
        /// Uses only the wargear's first listed slot. LINQ First throws when the wargear has no
        /// slots.
        /// </summary>
        public static long GetCharacterWargearSlotId(int characterType, Wargear wargear)
        {
            string equipSlot = RulesManager.Instance().GetByID<Object>(characterType).name + "_" + wargear.slots.First().slot;
            return Rules.Jenkins96.GetHash(equipSlot);
        }

        public static long WargearIdToItemDefId(int wargearId)
        {
            return GetWargearTxId(wargearId);
        }

        public static int ItemDefIdToWargearId(long itemDefId)
        {
            return GetWargearId(itemDefId);
        }

        /// <summary>
        /// Hashes the enum member's name text, so renaming a Currency member changes its database
        /// id.
        /// </summary>
        public static long GetCurrencyDBID(GameConst.Currency currencyType)
        {
            return GetDBID(ReflectionCache.Instance.EnumToString(currencyType));
        }

        public static long GetDefaultTxTempSpace()
        {
            return GetDBID("Hammerspace");
        }

        /// <summary>
        /// Every database id here is the plain hash of a name. GetDefaultTxTempSpace is just
        /// GetDBID of one fixed name.
        /// </summary>
        public static long GetDBID(string targetName)
        {
            return Rules.Jenkins96.GetHash(targetName);
        }

        /// <summary>
        /// When the name is missing, the error callback fires and the method still returns.
        /// TryGetValue leaves the out value at the enum default, so the result is mission.
        /// </summary>
        public static SupplyCacheType GetSupplyCacheFromWargearName(string name)
        {
            SupplyCacheType supplyCacheType = SupplyCacheType.mission;
            if (!supplyCacheLookupFromWargearName.TryGetValue(name, out supplyCacheType))
            {
                RulesManager.Instance().GameCallbacks.Error("GetSupplyCacheFromWargearName was asked for a bad SupplyCache WargearName: " + name);
            }

            return supplyCacheType;
        }

        /// <summary>
        /// Unlike GetEquipSlotIds, this covers every equipment slot, including slots that are not
        /// wargear slots. The ids come back in the order of equipmentSlotList.
        /// </summary>
        public static long[] GetCharacterEquipSlots(int characterType)
        {
            string characterName = characterType.ToString().ToUpper();
            Object characterObject = RulesManager.Instance().GetByID<Object>(characterType);
            
            long[] ret = new long[characterObject.equipmentSlotList.Count];
            for (int i=0, imax = ret.Length; i < imax; ++i)
            {
                ret[i] = Rules.Jenkins96.GetHash(characterObject.name + "_" + characterObject.equipmentSlotList[i].slot);
            }
            
            return ret;
        }

        public static string GetCharacterName(int characterType)
        {
            return RulesManager.Instance().GetByID<Object>(characterType).name;
        }

    }
}
