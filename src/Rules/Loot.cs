using System.Collections.Generic;
using System.Xml.Serialization;
using GARLETOR;

namespace Rules
{
    /// <summary>
    /// A loot table. Its results are names (of rewards, wargear, objects...). GIVE_ALL gives every
    /// entry whose conditions and requirement pass; CHOOSE draws count entries by weight.
    /// </summary>
    public class Loot : NamedResource
    {
        public LootOperation operation;
        public int count = 1;

        [XmlElement("entry")]
        public List<LootEntry> entries = new List<LootEntry>();

        public List<string> Execute(int level, object target = null, GARLETORRandom rand = null, int lootGrade = 0)
        {
            List<string> names = new List<string>();
            foreach (LootEntry entry in Roll(level, target, rand, lootGrade))
            {
                if (entry.loot != null)
                {
                    names.AddRange(entry.loot.Execute(level, target, rand, lootGrade));
                    continue;
                }
                for (int i = 0; i < entry.quantity; i++)
                    names.Add(entry.name);
            }
            return names;
        }

        /// <summary>
        /// Like Execute, but each result carries its entry's data block.
        /// </summary>
        public List<ComplexLootResult> ExecuteComplex(int level, object target, GARLETORRandom rand = null, int lootGrade = 0)
        {
            List<ComplexLootResult> results = new List<ComplexLootResult>();
            foreach (LootEntry entry in Roll(level, target, rand, lootGrade))
            {
                if (entry.loot != null)
                {
                    results.AddRange(entry.loot.ExecuteComplex(level, target, rand, lootGrade));
                    continue;
                }
                ComplexLootResult result = new ComplexLootResult();
                result.name = entry.name;
                result.rewards = entry.rewards;
                results.Add(result);
            }
            return results;
        }

        /// <summary>
        /// Every name the table can give, with no roll and no test.
        /// </summary>
        public List<string> GetEverything(object target, List<string> names = null)
        {
            if (names == null)
                names = new List<string>();
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].loot != null)
                    entries[i].loot.GetEverything(target, names);
                else if (!names.Contains(entries[i].name))
                    names.Add(entries[i].name);
            }
            return names;
        }

        private List<LootEntry> Roll(int level, object target, GARLETORRandom rand, int lootGrade)
        {
            if (rand == null)
                rand = RulesManager.random;
            List<LootEntry> open = entries.FindAll(e => e.IsOpen(level, target));
            if (operation == LootOperation.GIVE_ALL)
                return open;

            List<LootEntry> chosen = new List<LootEntry>();
            List<float> weights = open.ConvertAll(e => e.GetWeight(level, target, lootGrade));
            float total = 0.0f;
            for (int i = 0; i < weights.Count; i++)
                total += weights[i];
            for (int n = 0; n < count && total > 0.0f; n++)
            {
                float pick = rand.Range(0.0f, total);
                for (int i = 0; i < open.Count; i++)
                {
                    pick -= weights[i];
                    if (pick < 0.0f || i == open.Count - 1)
                    {
                        chosen.Add(open[i]);
                        break;
                    }
                }
            }
            return chosen;
        }
    }

    /// <summary>
    /// One line of a loot table: a name given quantity times, or a nested table. Its weight can be
    /// scaled by a graph of some quantity of the game, or by one of the target's modifiers.
    /// </summary>
    public class LootEntry
    {
        public string name = string.Empty;
        public int quantity = 1;
        public float weight = 1.0f;
        public LootWeightModifiers weightModifier;
        public ModifierType modifier;
        public Graph weightGraph;
        public string requirement = string.Empty;
        public Loot loot;

        [XmlElement("condition")]
        public ConditionList conditions = new ConditionList();

        [XmlElement("data")]
        public KeyValueData rewards = new KeyValueData("loot entry", "data");

        public bool IsOpen(int level, object target)
        {
            if (!conditions.Empty() && !conditions.Evaluate("loot", target, target))
                return false;
            if (string.IsNullOrEmpty(requirement))
                return true;
            LootRequirements requirements = RulesManager.instance.GetByName<LootRequirements>(requirement);
            return requirements != null && requirements.IsMet(level, target);
        }

        public float GetWeight(int level, object target, int lootGrade)
        {
            IGameCallbacks callbacks = RulesManager.instance.callbacks;
            switch (weightModifier)
            {
                case LootWeightModifiers.ModifierAdd:
                    return weight + callbacks.GetRulesMixin(target).GetModifier(modifier);
                case LootWeightModifiers.ModifierPercent:
                    return weight * (1.0f + callbacks.GetRulesMixin(target).GetModifier(modifier) * 0.01f);
                case LootWeightModifiers.GraphToMissionLevelDifference:
                    return weight * weightGraph.Evaluate(level - callbacks.GetCurrentMissionLevel());
                case LootWeightModifiers.GraphToCharacterLevel:
                    return weight * weightGraph.Evaluate(callbacks.GetLevel(target));
                case LootWeightModifiers.GraphToHealthPercent:
                    return weight * weightGraph.Evaluate(callbacks.GetCurrentHealth(target) / callbacks.GetMaxHealth(target));
                case LootWeightModifiers.GraphToGuildLevel:
                    return weight * weightGraph.Evaluate(callbacks.GetCurrentGuildLevel());
                case LootWeightModifiers.GraphToPremiumLevel:
                    return weight * weightGraph.Evaluate(callbacks.GetPremiumLevel());
                case LootWeightModifiers.GraphToLootGrade:
                    return weight * weightGraph.Evaluate(lootGrade);
                default:
                    return weight;
            }
        }
    }

    /// <summary>
    /// What a loot entry needs to be given: a level range (0: none), space in a boost container,
    /// something unlocked, a mission completed.
    /// </summary>
    public class LootRequirements : NamedResource
    {
        public int minLevel;
        public int maxLevel;
        public string containerHasSpace = string.Empty;
        public string unlocked = string.Empty;
        public string missionComplete = string.Empty;

        public bool IsMet(int level, object target)
        {
            IGameCallbacks callbacks = RulesManager.instance.callbacks;
            if (level < minLevel || (maxLevel > 0 && level > maxLevel))
                return false;
            if (!string.IsNullOrEmpty(containerHasSpace) && !callbacks.DoesContainerHaveSpace(target, containerHasSpace))
                return false;
            if (!string.IsNullOrEmpty(unlocked) && !callbacks.IsUnlocked(unlocked, target))
                return false;
            return string.IsNullOrEmpty(missionComplete) || callbacks.IsMissionComplete(target, missionComplete);
        }
    }

    /// <summary>
    /// One result of Loot.ExecuteComplex: the entry's name and its data block.
    /// </summary>
    public class ComplexLootResult
    {
        public string name = string.Empty;
        public KeyValueData rewards;
    }

    /// <summary>
    /// A curve through points, straight between them and flat past the ends.
    /// </summary>
    public class Graph : NamedResource
    {
        [XmlElement("point")]
        public List<GraphPoint> points = new List<GraphPoint>();

        public float Evaluate(float x, object target = null)
        {
            if (points.Count == 0)
                return 0.0f;
            if (x <= points[0].x)
                return points[0].y;
            for (int i = 1; i < points.Count; i++)
            {
                GraphPoint a = points[i - 1], b = points[i];
                if (x <= b.x)
                    return b.x == a.x ? b.y : a.y + (b.y - a.y) * (x - a.x) / (b.x - a.x);
            }
            return points[points.Count - 1].y;
        }
    }

    public class GraphPoint
    {
        public float x;
        public float y;
    }

    /// <summary>
    /// A named curve of the data. No code reads curves yet.
    /// </summary>
    public class CurveData : NamedResource
    {
    }

    /// <summary>
    /// A named curve behaviour of the data. No code reads it yet.
    /// </summary>
    public class CurveBehaviour : NamedResource
    {
    }

    /// <summary>
    /// A named list of curve behaviours of the data.
    /// </summary>
    public class CurveBehaviourList : NamedResource
    {
        [XmlElement("curveBehaviour")]
        public List<CurveBehaviour> curveBehaviours = new List<CurveBehaviour>();
    }
}
