using System.Collections.Generic;
using System.Xml.Serialization;
using common.x;
using TalviNia;
using UnityEngine;

namespace Rules
{
    /// <summary>
    /// An item a character wears in one or more of its slots; its statuses go on the wearer. A
    /// wargear tagged characterPurchase or characterRewardOnly stands for the character of the
    /// same name in the store.
    /// </summary>
    public class Wargear : Object
    {
        [XmlElement("slot")]
        public List<EquipmentSlot> slots = new List<EquipmentSlot>();

        [XmlElement("modelData")]
        public List<ModelData> modelDataList = new List<ModelData>();

        public float cashprice;
        public int premiumprice;
        public float socialprice;
        public float lootprice;

        public Loot lootOnDestruction;
    }

    /// <summary>
    /// A wargear as a character has it: its level, its level cap and the augmentors put in it.
    /// </summary>
    public class WargearInstance
    {
        public Wargear desc;
        public int level;
        public int maxLevel;
        public AugmentorInstance[] augments;
        internal List<StatusInstance> statusInstances = new List<StatusInstance>();

        public WargearInstance(Wargear desc, int level, int maxLevel = 0, AugmentorInstance[] augments = null)
        {
            this.desc = desc;
            this.level = level;
            this.maxLevel = maxLevel > level ? maxLevel : level;
            // One entry for each of the wargear's augmentor slots, an empty slot's null.
            this.augments = augments ?? new AugmentorInstance[0];
            if (desc != null && this.augments.Length < desc.augmentorSlots.Count)
            {
                System.Array.Resize(ref this.augments, desc.augmentorSlots.Count);
            }
        }

        public string wargearType
        {
            get { return desc.name; }
        }

        internal IEnumerable<KeyValuePair<Status, int>> AllStatuses()
        {
            foreach (Status status in desc.AllStatuses())
                yield return new KeyValuePair<Status, int>(status, level);
            for (int i = 0; i < augments.Length; i++)
            {
                if (augments[i] == null)
                    continue;
                for (int s = 0; s < augments[i].desc.statusList.Count; s++)
                    yield return new KeyValuePair<Status, int>(augments[i].desc.statusList[s], augments[i].level);
            }
        }

        public void GetRatings(object target, XDictionary<string, Rating.Data> ratings, XHashSet<int> ignoreList)
        {
            desc.GetRatings(target, ratings, ignoreList, level);
            for (int i = 0; i < augments.Length; i++)
            {
                if (augments[i] != null)
                    augments[i].desc.GetRatings(target, ratings, ignoreList, augments[i].level);
            }
        }

        /// <summary>
        /// One line per status with a description, with the status's icon.
        /// </summary>
        public List<AttributeDisplay> GetAttributeDisplay(object target)
        {
            List<AttributeDisplay> result = new List<AttributeDisplay>();
            List<string> text = new List<string>();
            foreach (KeyValuePair<Status, int> entry in AllStatuses())
            {
                text.Clear();
                entry.Key.GetRulesLocDescriptions(entry.Value, text);
                for (int i = 0; i < text.Count; i++)
                {
                    AttributeDisplay line = new AttributeDisplay();
                    line.description = text[i];
                    line.icon = entry.Key.icon;
                    result.Add(line);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// A kind of augmentor and of augmentor slot: a wargear's slot takes augmentors of its type.
    /// </summary>
    public class AugmentorType : NamedResource
    {
        public string type = string.Empty;
        public LocString locName = new LocString();
        public IconInfo icon = new IconInfo();
    }

    /// <summary>
    /// An add-on put in a wargear's augmentor slot; its statuses go on the wearer at its level.
    /// </summary>
    public class Augmentor : Object
    {
        public AugmentorType type = new AugmentorType();
    }

    public class AugmentorInstance
    {
        public Augmentor desc;
        public int level;

        public AugmentorInstance(Augmentor desc, int level)
        {
            this.desc = desc;
            this.level = level;
        }
    }

    /// <summary>
    /// A rating shown for a character (health, armour...): the sum of one modifier over the
    /// character's statuses and gear, times globalMultiplier.
    /// </summary>
    public class Rating : NamedResource
    {
        public ModifierType modifier;
        public float globalMultiplier = 1.0f;
        public LocString locName = new LocString();

        public class Data
        {
            public float value;
            public float globalMultiplier;

            public Data(float globalMultiplier)
            {
                this.globalMultiplier = globalMultiplier;
            }
        }
    }

    /// <summary>
    /// The wargear a character wears, by slot. Equipping puts the wargear's statuses on the
    /// character; unequipping takes them off.
    /// </summary>
    public class EquipmentModule
    {
        public List<WargearInstance> equipmentList = new List<WargearInstance>();
        public Dictionary<string, List<WargearInstance>> slotLookup = new Dictionary<string, List<WargearInstance>>();

        private GameObject owner;
        private RulesMixin rules;

        public EquipmentModule(GameObject owner, RulesMixin rules, Object objectDef)
        {
            this.owner = owner;
            this.rules = rules;
            for (int i = 0; i < objectDef.equipmentSlotList.Count; i++)
                slotLookup[objectDef.equipmentSlotList[i].slot] = new List<WargearInstance>();
        }

        public WargearInstance Equip(string wargearName, int level, AugmentorInstance[] augments)
        {
            return Equip(wargearName, level, level, augments);
        }

        public WargearInstance Equip(string wargearName, int level, int maxLevel, AugmentorInstance[] augments)
        {
            Wargear wargear = RulesManager.instance.GetByName<Wargear>(wargearName);
            if (wargear == null)
                return null;
            return Equip(new WargearInstance(wargear, level, maxLevel, augments));
        }

        /// <summary>
        /// Takes off whatever is in the wargear's slots first.
        /// </summary>
        public WargearInstance Equip(WargearInstance wargear)
        {
            for (int i = 0; i < wargear.desc.slots.Count; i++)
            {
                List<WargearInstance> inSlot;
                if (!slotLookup.TryGetValue(wargear.desc.slots[i].slot, out inSlot))
                {
                    inSlot = new List<WargearInstance>();
                    slotLookup[wargear.desc.slots[i].slot] = inSlot;
                }
                while (inSlot.Count > 0)
                    UnEquip(inSlot[0]);
                inSlot.Add(wargear);
            }
            equipmentList.Add(wargear);
            foreach (KeyValuePair<Status, int> entry in wargear.AllStatuses())
                wargear.statusInstances.Add(rules.AddStatus(entry.Key, owner, owner, entry.Value));
            return wargear;
        }

        public void UnEquip(string wargearName)
        {
            WargearInstance wargear = equipmentList.Find(w => w.desc.name == wargearName);
            if (wargear != null)
                UnEquip(wargear);
        }

        private void UnEquip(WargearInstance wargear)
        {
            equipmentList.Remove(wargear);
            foreach (List<WargearInstance> inSlot in slotLookup.Values)
                inSlot.Remove(wargear);
            for (int i = 0; i < wargear.statusInstances.Count; i++)
                rules.RemoveStatus(wargear.statusInstances[i]);
            wargear.statusInstances.Clear();
        }

        public void ClearAllSlots()
        {
            while (equipmentList.Count > 0)
                UnEquip(equipmentList[0]);
        }

        public string[] GetEquipmentList()
        {
            return equipmentList.ConvertAll(w => w.desc.name).ToArray();
        }

        /// <summary>
        /// The mean level of the count highest-level items worn (of fewer, if fewer are worn).
        /// </summary>
        public int GetTopAverageLevel(int count)
        {
            List<int> levels = equipmentList.ConvertAll(w => w.level);
            levels.Sort((a, b) => b.CompareTo(a));
            int taken = System.Math.Min(count, levels.Count);
            if (taken <= 0)
                return 0;
            int sum = 0;
            for (int i = 0; i < taken; i++)
                sum += levels[i];
            return sum / taken;
        }
    }
}
