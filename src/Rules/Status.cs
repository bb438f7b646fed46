using System.Collections.Generic;
using System.Xml.Serialization;
using TalviNia;

namespace Rules
{
    /// <summary>
    /// A status that rules put on an object. While on, it lends its modifiers and its rules to the
    /// object's RulesMixin. It ends after duration seconds (0 or less: never), and combine says how
    /// a second copy on the same object stacks with the first.
    /// </summary>
    public class Status : NamedResource
    {
        public float duration;
        public float cooldown;
        public float value;
        public StatusCombine combine;
        public string group = string.Empty;
        public Tags tags = new Tags();

        [XmlElement("modifier")]
        public List<Modifier> modifiers = new List<Modifier>();

        public EventRules ruleList = new EventRules();

        public LocString locName = new LocString();
        public LocString locDescription = new LocString();
        public IconInfo icon = new IconInfo();

        public string buttonType = string.Empty;
        public string abilityTrigger = string.Empty;
        public ConditionList abilityConditions = new ConditionList();
        public bool persistDeath;

        [XmlElement("vfxtrigger")]
        public List<VFXTrigger> vfxtriggers = new List<VFXTrigger>();

        [XmlElement("sfxtrigger")]
        public List<SFXTrigger> sfxtriggers = new List<SFXTrigger>();

        [XmlElement("animationVar")]
        public List<AnimationVar> animationVars = new List<AnimationVar>();

        [XmlElement("collider")]
        public List<CapsuleCollider> colliders = new List<CapsuleCollider>();

        public MusicTrigger musicTrigger;
        public CameraPolicy cameraPolicy;
        public SoundAlter sfxAlter;

        /// <summary>
        /// The value the status lends to one modifier type at the given level.
        /// </summary>
        public float GetModifier(ModifierType type, int level)
        {
            float result = 0.0f;
            for (int i = 0; i < modifiers.Count; i++)
            {
                if (modifiers[i].type == type)
                    result += modifiers[i].GetValue(level);
            }
            return result;
        }

        /// <summary>
        /// The status's description with $VALUE set to its first modifier at the given level.
        /// </summary>
        public void GetRulesLocDescriptions(int level, List<string> descriptions)
        {
            if (string.IsNullOrEmpty(locDescription.id))
                return;
            string text = RulesManager.instance.callbacks.GetLocalizedStringByLocID(locDescription.id);
            if (modifiers.Count > 0)
                text = text.Replace("$VALUE", RulesManager.instance.callbacks.GetDisplayNumber(modifiers[0].GetValue(level)));
            descriptions.Add(text);
        }
    }

    /// <summary>
    /// One modifier of a status: value plus valuePerLevel for each level of the status.
    /// </summary>
    public class Modifier
    {
        public ModifierType type;
        public float value;
        public float valuePerLevel;

        public float GetValue(int level)
        {
            return value + valuePerLevel * (level > 0 ? level : 0);
        }
    }

    /// <summary>
    /// Statuses of which an object holds one at a time: adding one of the group's statuses
    /// removes the others of the group from that object.
    /// </summary>
    public class StatusGroup : NamedResource
    {
        [XmlElement("status")]
        public List<string> statuses = new List<string>();
    }

    /// <summary>
    /// A status on one object. Times are on the owning mixin's clock
    /// (RulesMixin.totalElapsedTimeInSeconds); id is unique and above zero.
    /// </summary>
    public class StatusInstance
    {
        private static int nextID;

        public int id;
        public Status status;
        public object caster;
        public object target;
        public int level;
        public int runtimeValue;
        public float expiryTime;
        public float cooldownTimerNext;
        public bool isRemoved;
        internal RulesMixin owner;

        public StatusInstance(Status status, object caster, object target, int level, float now)
        {
            id = ++nextID;
            this.status = status;
            this.caster = caster;
            this.target = target;
            this.level = level;
            runtimeValue = (int)status.value;
            expiryTime = status.duration > 0.0f ? now + status.duration : float.MaxValue;
        }
    }
}
