using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using common.x;
using TalviNia;

namespace Rules
{
    /// <summary>
    /// Conditions joined by listType; an empty list passes. A named top-level &lt;condition&gt;
    /// is itself a list (Condition derives from it), so GetByName&lt;ConditionList&gt; finds it.
    /// Add(Condition) comes first, as XMLReader fills a container through its first Add method.
    /// </summary>
    public class ConditionList : NamedResource
    {
        public ConditionListType listType;

        [XmlElement("condition")]
        public List<Condition> conditions = new List<Condition>();

        [XmlElement("conditionList")]
        public List<ConditionList> conditionLists = new List<ConditionList>();

        public void Add(Condition condition)
        {
            conditions.Add(condition);
        }

        public bool Empty()
        {
            return conditions.Count == 0 && conditionLists.Count == 0;
        }

        public bool Evaluate(string caller, object self, object target)
        {
            List<StatusInstance> found = null;
            return Evaluate(caller, self, target, null, ref found);
        }

        public virtual bool Evaluate(string caller, object self, object target, RuleContext context, ref List<StatusInstance> found)
        {
            int count = conditions.Count + conditionLists.Count;
            if (count == 0)
                return true;
            int passed = 0;
            for (int i = 0; i < conditions.Count; i++)
            {
                if (conditions[i].Evaluate(caller, self, target, context, ref found))
                    passed++;
            }
            for (int i = 0; i < conditionLists.Count; i++)
            {
                if (conditionLists[i].Evaluate(caller, self, target, context, ref found))
                    passed++;
            }
            switch (listType)
            {
                case ConditionListType.OR: return passed > 0;
                case ConditionListType.NAND: return passed == 0;
                case ConditionListType.NOR: return passed < count;
                default: return passed == count;
            }
        }

        public List<string> GetRulesLocDescriptions()
        {
            List<string> descriptions = new List<string>();
            GetRulesLocDescriptions(descriptions);
            return descriptions;
        }

        protected virtual void GetRulesLocDescriptions(List<string> descriptions)
        {
            for (int i = 0; i < conditions.Count; i++)
                conditions[i].GetRulesLocDescriptions(descriptions);
            for (int i = 0; i < conditionLists.Count; i++)
                conditionLists[i].GetRulesLocDescriptions(descriptions);
        }
    }

    /// <summary>
    /// One test: the condition callback named by type gives a number for the object picked by
    /// target (the rule's target unless SELF or another type), which comparison compares with
    /// compareTo (RNG: from compareTo to compareToMax); with no comparison any non-zero result
    /// passes. value is the callback's own parameter (a tag, a status name...). Conditions inside
    /// it must pass too.
    /// </summary>
    public class Condition : ConditionList
    {
        public string type = string.Empty;
        public TargetType target;
        public string value = string.Empty;
        public Comparison comparison;
        public float compareTo;
        public float compareToMax;

        [XmlElement("data")]
        public KeyValueData datas = new KeyValueData("condition", "data");

        public LocString locDescription = new LocString();

        public override bool Evaluate(string caller, object self, object target, RuleContext context, ref List<StatusInstance> found)
        {
            if (!string.IsNullOrEmpty(type) && !Test(caller, self, target, context, ref found))
                return false;
            return base.Evaluate(caller, self, target, context, ref found);
        }

        private bool Test(string caller, object self, object target, RuleContext context, ref List<StatusInstance> found)
        {
            IConditionCallback callback = RulesManager.instance.ConditionCallbacks.Get(type);
            if (callback == null)
            {
                RulesManager.instance.callbacks.Error(string.Format("{0}: no condition {1}", caller, type));
                return false;
            }
            if (found == null)
                found = new List<StatusInstance>();
            object conditionTarget = Rule.Pick(this.target, self, target, context != null ? context.statusInstance : null);
            float result = callback.Evaluate(this, conditionTarget, self, ref found, context);
            switch (comparison)
            {
                case Comparison.GT: return result > compareTo;
                case Comparison.LT: return result < compareTo;
                case Comparison.EQ: return result == compareTo;
                case Comparison.NE: return result != compareTo;
                case Comparison.GTE: return result >= compareTo;
                case Comparison.LTE: return result <= compareTo;
                case Comparison.RNG: return result >= compareTo && result <= compareToMax;
                default: return result != 0.0f;
            }
        }

        protected override void GetRulesLocDescriptions(List<string> descriptions)
        {
            if (!string.IsNullOrEmpty(locDescription.id))
                descriptions.Add(RulesManager.instance.callbacks.GetLocalizedStringByLocID(locDescription.id));
            base.GetRulesLocDescriptions(descriptions);
        }
    }

    /// <summary>
    /// One step of a rule's target search, run by the search callback named by type.
    /// </summary>
    public class Search
    {
        public string type = string.Empty;
        public string value = string.Empty;
        public float length;
        public float radius;
        public Direction direction;
        public float directionOffset = 1.0f;
        public float angleOffset;
    }

    /// <summary>
    /// A set of tags, written &lt;tags&gt;&lt;tag&gt;name&lt;/tag&gt;&lt;/tags&gt;.
    /// </summary>
    public class Tags : IEnumerable<string>
    {
        [XmlElement("tag")]
        public XHashSet<string> tags = new XHashSet<string>();

        public bool Contains(string tag)
        {
            return tags.Contains(tag);
        }

        public void Add(string tag)
        {
            tags.Add(tag);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return ((IEnumerable<string>)tags).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Named tags a condition can be tested against (the ObjectTag condition matches by name).
    /// </summary>
    public class TagList : NamedResource
    {
        [XmlElement("tag")]
        public List<NamedResource> tagList = new List<NamedResource>();

        public int Count
        {
            get { return tagList.Count; }
        }
    }
}
