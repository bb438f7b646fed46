using System.Collections.Generic;
using System.Xml.Serialization;
using common.x;
using TalviNia;

namespace Rules
{
    /// <summary>
    /// A record with rules of its own, such as a screen, a button or a campaign.
    /// </summary>
    public class ObjectDesc : NamedResource
    {
        public EventRules ruleList = new EventRules();
    }

    /// <summary>
    /// A kind of object the game spawns (a character, an enemy, a projectile, a pickup): its
    /// model, its statuses and what it is worth. The character the player buys is an object and a
    /// wargear of the same name.
    /// </summary>
    public class Object : ObjectDesc
    {
        public LocString locName = new LocString();
        public LocString locDescription = new LocString();
        public IconInfo icon = new IconInfo();
        public Tags tags = new Tags();

        [XmlElement("condition")]
        public ConditionList conditions = new ConditionList();

        [XmlElement("data")]
        public KeyValueData data = new KeyValueData("object", "data");

        [XmlElement("status")]
        public List<Status> statusList = new List<Status>();

        public Status dedicatedStatus;

        public string model = string.Empty;
        public string gameObjectName = string.Empty;
        public string spawnFromChildGameObject = string.Empty;
        public string layer = string.Empty;
        public string unityTag = string.Empty;
        public string archetype = string.Empty;
        public int rarity;
        public int level;

        public float health;
        public float power;
        public float value;
        public int valueLevel;
        public int expForLevel;
        public Graph expLevelGraph;
        public float expRewardValueRatio;
        public float currencyRewardValueRatio;

        public Loot lootOnCreation;
        public Loot lootOnDeath;

        public MovementType movementType;
        public float speed;
        public float distance;
        public float weight;
        public float angleOffset;
        public float recycleDelay;
        public int penetration;
        public bool resetOnDeath;
        public bool groundCheck;
        public bool lockPosition;
        public bool lockXRotation;
        public bool lockYRotation;
        public bool lockZRotation;
        public CombineMeshMode combineMesh;

        public CapsuleCollider capsuleCollider;
        public SphereCollider sphereCollider;
        public BoxCollider boxCollider;
        public CharacterControllerCollider characterControllerCollider;

        [XmlElement("component")]
        public List<string> componentList = new List<string>();

        [XmlElement("collisionRelationship")]
        public List<string> collisionRelationships = new List<string>();

        [XmlElement("distanceExpiredEvent")]
        public List<string> distanceExpiredEvents = new List<string>();

        [XmlElement("equipmentSlot")]
        public List<EquipmentSlot> equipmentSlotList = new List<EquipmentSlot>();

        [XmlElement("augmentorSlot")]
        public List<AugmentorType> augmentorSlots = new List<AugmentorType>();

        [XmlElement("attribute")]
        public List<AttributeData> attributeDataList = new List<AttributeData>();

        [XmlElement("boostData")]
        public List<BoostDisplayData> boostDataList = new List<BoostDisplayData>();

        [XmlElement("equipmentAtlasLayout")]
        public List<EquipmentAtlasLayout> EquipmentAtlasLayouts = new List<EquipmentAtlasLayout>();

        public int equipmentTextureAtlasSize;

        /// <summary>
        /// The one collider the object is given, whichever kind its data names.
        /// </summary>
        public ColliderData collider
        {
            get
            {
                if (capsuleCollider != null)
                    return capsuleCollider;
                if (sphereCollider != null)
                    return sphereCollider;
                if (boxCollider != null)
                    return boxCollider;
                return characterControllerCollider;
            }
        }

        /// <summary>
        /// The object's worth at a level: value, plus value times level times valueLevel.
        /// </summary>
        public float CalculateValue(int atLevel)
        {
            return value + value * atLevel * valueLevel;
        }

        internal IEnumerable<Status> AllStatuses()
        {
            for (int i = 0; i < statusList.Count; i++)
                yield return statusList[i];
            if (dedicatedStatus != null)
                yield return dedicatedStatus;
        }

        /// <summary>
        /// Adds the object's statuses' modifiers to each rating they feed. A status already in
        /// ignoreList is skipped, so one status counts once over an object and its gear.
        /// </summary>
        public void GetRatings(object target, XDictionary<string, Rating.Data> ratings, XHashSet<int> ignoreList, int atLevel)
        {
            List<Rating> allRatings = RulesManager.instance.GetAllOfType<Rating>();
            foreach (Status status in AllStatuses())
            {
                if (ignoreList.Contains(status.id))
                    continue;
                ignoreList.Add(status.id);
                for (int r = 0; r < allRatings.Count; r++)
                {
                    Rating rating = allRatings[r];
                    Rating.Data data;
                    if (!ratings.TryGetValue(rating.name, out data))
                    {
                        data = new Rating.Data(rating.globalMultiplier);
                        ratings.Add(rating.name, data);
                    }
                    data.value += status.GetModifier(rating.modifier, atLevel);
                }
            }
        }

        public List<string> GetRulesLocDescriptions(object target, int atLevel = 0)
        {
            return GetRulesLocDescriptions(target, atLevel, new List<string>());
        }

        /// <summary>
        /// The descriptions of the object's statuses at a level, added to descriptions.
        /// </summary>
        public List<string> GetRulesLocDescriptions(object target, int atLevel, List<string> descriptions)
        {
            foreach (Status status in AllStatuses())
                status.GetRulesLocDescriptions(atLevel, descriptions);
            return descriptions;
        }
    }

    /// <summary>
    /// One equipment slot of a character (slot is its name); wargear names the slots it fits.
    /// </summary>
    public class EquipmentSlot
    {
        public string slot = string.Empty;
        public bool isWargearSlot;
    }

    /// <summary>
    /// A rating shown on the inventory screen, with its icon.
    /// </summary>
    public class AttributeData
    {
        public string rating = string.Empty;
        public IconInfo icon = new IconInfo();
    }

    /// <summary>
    /// One line of a wargear's attributes as the info panel shows it.
    /// </summary>
    public class AttributeDisplay
    {
        public string description = string.Empty;
        public IconInfo icon = new IconInfo();
    }

    /// <summary>
    /// A boost an object shows, by the boost's name.
    /// </summary>
    public class BoostDisplayData
    {
        public string boost = string.Empty;
    }

    /// <summary>
    /// Where an equipment slot's texture goes in a character's texture atlas, as x, y and width,
    /// height fractions.
    /// </summary>
    public class EquipmentAtlasLayout
    {
        public string equipmentSlot = string.Empty;

        [XmlElement("texturePosition")]
        public List<float> texturePosition = new List<float>();

        [XmlElement("textureSize")]
        public List<float> textureSize = new List<float>();
    }

    /// <summary>
    /// A model and texture a wargear shows when its conditions pass for the wearer.
    /// </summary>
    public class ModelData
    {
        public string model = string.Empty;
        public string texture = string.Empty;

        [XmlElement("condition")]
        public ConditionList conditions = new ConditionList();
    }

    /// <summary>
    /// What every rules collider has; centre and size are "x,y,z" strings.
    /// </summary>
    public class ColliderData
    {
        public bool isTrigger;
        public string center = string.Empty;
    }

    public class CapsuleCollider : ColliderData
    {
        public float radius;
        public float height;
        public string bone = string.Empty;
        public string onEnterEvent = string.Empty;
        public string onExitEvent = string.Empty;
    }

    public class SphereCollider : ColliderData
    {
        public float radius;
    }

    public class BoxCollider : ColliderData
    {
        public string size = string.Empty;
    }

    public class CharacterControllerCollider : ColliderData
    {
        public float radius;
        public float height;
    }

    /// <summary>
    /// A sprite path and a colour ("0xRRGGBB").
    /// </summary>
    public class IconInfo
    {
        public string path = string.Empty;
        public string color = string.Empty;
    }
}
