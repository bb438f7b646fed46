using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
    /// <summary>
    /// The game's tuning numbers, one record named GlobalTuningData.
    /// </summary>
    public class GameTuningData : NamedResource
    {
        public const string GLOBAL_TUNING_DATA = "GlobalTuningData";

        public static GameTuningData Get()
        {
            return RulesManager.instance.GetByName<GameTuningData>(GLOBAL_TUNING_DATA);
        }

        public int characterMaxLevel;
        public int wargearNumForAverageLevel = 1;
        public int secondaryResourceMax;
        public int secondaryResourceUseMin;
        public float secondaryChargeDelay;
        public int statusColliderPoolSize;
        public float eliteEnemyDistanceWeight = 1.0f;
        public float KickerGlobalScaleMultiplier = 1.0f;
        public string defaultAttributeTextColor = "FFFFFF";
        public bool showCampaignScreenGARLETORLogin;
        public int dailyRewardRerollCost;
        public double dailyRewardSecondsBetweenClaims;

        [XmlElement("dailyRewardLoot")]
        public List<Loot> dailyRewardLoots = new List<Loot>();

        [XmlElement("playableCharacter")]
        public List<string> playableCharacterNames = new List<string>();

        [XmlElement("supplyCacheLink")]
        public List<SupplyCacheTypeLink> supplyCacheLinks = new List<SupplyCacheTypeLink>();

        [XmlElement("achievement")]
        public List<AchievementQuestLookup> achievements = new List<AchievementQuestLookup>();

        [XmlElement("movementLobTuning")]
        public List<MovementLobTuning> movementLobTunings = new List<MovementLobTuning>();

        [XmlElement("movementHover")]
        public List<MovementHover> movementHovers = new List<MovementHover>();

        public MovementData movementData = new MovementData();
        public GameplayData gameplayData = new GameplayData();
        public ScoreData scoreData = new ScoreData();
        public PerformanceData PerformanceData = new PerformanceData();
        public InputData inputData = new InputData();
        public FireteamData fireteamData = new FireteamData();
        public QuestData timedQuestData = new QuestData();
        public InventoryTuning inventoryTuning = new InventoryTuning();
        public CampaignStamina campaignStamina = new CampaignStamina();
        public OnboardTuningData onboardTuningData = new OnboardTuningData();
        public RangedAttackData rangedAttackData = new RangedAttackData();
        public RestXPTuningData restXPTuningData = new RestXPTuningData();
        public PvPData pvpData = new PvPData();
        public PurchaseConfirmationThreshold purchaseConfirmationThreshold = new PurchaseConfirmationThreshold();
        public StarRewardData starRewards = new StarRewardData();
        public NewsData newsData = new NewsData();

        /// <summary>
        /// The most inventory slots a character can have: every page's worth, the free ones and
        /// those bought.
        /// </summary>
        public int GetMaxInventorySize()
        {
            return inventoryTuning.inventorySlotsPerPage * inventoryTuning.numberOfPages;
        }
    }

    /// <summary>
    /// How the runner speeds up, slows down and slides (angles in degrees).
    /// </summary>
    public class MovementData
    {
        public float accelerationRate = 0.1f;
        public float decelerationRate = 0.1f;
        public bool pressAccelerate;
        public float slidingSpeedFactor = 1.0f;
        public float slidingBeginAngle = 90.0f;
        public float slidingAngleMarginProportion;
    }

    public class GameplayData
    {
        public int respawnInGameCost;
        public int respawnInGameCostScalePerUse;
        public float killSlowSpeed = 1.0f;
        public float killSlowDuration;
        public float hitFlashDuration;
        public float hitSlowSpeed = 1.0f;
        public float hitSlowDuration;
        public int MaxChasingEnemies;
        public int secondaryResourceCost;
        public float AboveSearchVal;
        public float BelowSearchVal;
    }

    /// <summary>
    /// Score tuning; respawnPenalty holds one percentage per challenge index.
    /// </summary>
    public class ScoreData
    {
        public float killMultiplier;
        public float silverPickupMultiplier;
        public float secondsPerDistance;
        public float timeFromValue;

        [XmlElement("respawnPenalty")]
        public List<float> respawnPenalty = new List<float>();

        [XmlElement("characterScore")]
        public List<CharacterScore> characterScores = new List<CharacterScore>();
    }

    /// <summary>
    /// Extra time a level gives for a character in it.
    /// </summary>
    public class CharacterScore
    {
        public string character = string.Empty;
        public float extraTime;
    }

    /// <summary>
    /// The performance bar: it drains over time, fills with kills and pickups, and each stage it
    /// passes multiplies the score.
    /// </summary>
    public class PerformanceData
    {
        public float BaseDrain;
        public float KillMultiplier;
        public float DamageDrainDelay;
        public float TakeDamageMultiplier;
        public float PickupPerformanceValue;

        [XmlElement("stage")]
        public List<PerformanceStage> PerformaceStrata = new List<PerformanceStage>();
    }

    /// <summary>
    /// A stage of the performance bar: from Points up, scores are multiplied by ScoreMultiplier,
    /// the bar drains DrainMultiplier times as fast, and sfx plays on reaching it.
    /// </summary>
    public class PerformanceStage
    {
        public float Points;
        public int ScoreMultiplier = 1;
        public float DrainMultiplier = 1.0f;
        public string sfx = string.Empty;
    }

    public class InputData
    {
        public float InputAxisDeadZone;
        public float SwipeDistanceMin;
        public float SwipeDistanceMax;
        public float SwipeJumpAngle;
        public float SwipeSpeedThreshold;
        public bool UseSwipeVelocity;
        public float BlockSwipeLeftStart;
        public float BlockSwipeRightStart;

        [XmlElement("axis")]
        public List<InputAxis> axis = new List<InputAxis>();

        [XmlElement("button")]
        public List<InputButton> button = new List<InputButton>();
    }

    /// <summary>
    /// A gamepad axis (a ControllerAnalogs name) and the actions its two directions press.
    /// </summary>
    public class InputAxis
    {
        public string binding = string.Empty;
        public InputButton.InputAction actionPositive;
        public InputButton.InputAction actionNegative;
    }

    /// <summary>
    /// A key or gamepad button and the action it presses.
    /// </summary>
    public class InputButton
    {
        public enum InputAction
        {
            HORIZONTAL_RIGHT,
            HORIZONTAL_LEFT,
            BUTTON_ACTION_01,
            BUTTON_ACTION_02,
            BUTTON_BOOST_01,
            BUTTON_BOOST_02,
            BUTTON_BOOST_03,
            BUTTON_BOOST_04,
            BUTTON_JUMP,
            BUTTON_BLOCK,
        }

        public enum SourceInput
        {
            KEYBOARD,
            JOYSTICK,
        }

        public InputAction action;
        public SourceInput source;
        public UnityEngine.KeyCode keyboardBinding;
        public ControllerButtons joystickBinding;
    }

    /// <summary>
    /// Fireteam missions: skipping costs, rewards, duration and cooldown (seconds), slots, and the
    /// graph from content progress to a level offset.
    /// </summary>
    public class FireteamData
    {
        public int skipCost;
        public string skipCurrency = "Hard";
        public Graph difficultyGraph;
        public Loot missionCompleteRewards = new Loot();
        public Loot minimumGoalCompleteRewards = new Loot();
        public int missionDuration;
        public int cooldownDuration;
        public int numberOfTotalSlots;
    }

    /// <summary>
    /// Timed quests: the cost and currency (a GameConst.Currency name) of a reroll.
    /// </summary>
    public class QuestData
    {
        public int reRollCost;
        public string reRollCurrency = "Soft";
    }

    public class InventoryTuning
    {
        public int inventorySlotsPerPage;
        public int numberOfFreePages = 1;
        public int numberOfPages = 1;
        public string additionalSlotCurrencyType = "Hard";
        public string additionalSlotCurrencyIcon = string.Empty;
    }

    public class CampaignStamina
    {
        public int initialStamina;
    }

    /// <summary>
    /// The onboarding levels: a comma list of node names, and how many there are.
    /// </summary>
    public class OnboardTuningData
    {
        public string onboardingLevelNodes = string.Empty;
        public int onboardingLevelTotal;
    }

    public class RangedAttackData
    {
        public float forwardAttackCutOffDistance;
        public float rearAttackCutOffDistance;
    }

    public class RestXPTuningData
    {
        public float normalXPmultiplier = 1.0f;
        public float restXPmultiplier = 1.0f;
    }

    /// <summary>
    /// PvP tuning, and the battle types the PvP screens find by name.
    /// </summary>
    public class PvPData
    {
        public int defaultOpponentToShow;

        [XmlElement("battleType")]
        public List<PvPBattleType> battleTypes = new List<PvPBattleType>();
    }

    /// <summary>
    /// Prices up to which a purchase needs no confirmation, per currency.
    /// </summary>
    public class PurchaseConfirmationThreshold
    {
        public int currency;
        public int premiumCurrency;
        public int pvpCurrency;
    }

    /// <summary>
    /// The rewards for stars won on the campaign, in order.
    /// </summary>
    public class StarRewardData
    {
        [XmlElement("starReward")]
        public List<StarRewards.StarReward> rewardList = new List<StarRewards.StarReward>();
    }

    /// <summary>
    /// News shown on the landing screen in one popup: each item whose conditions pass, once or
    /// every time.
    /// </summary>
    public class NewsData
    {
        [XmlElement("news")]
        public List<NewsDesc> news = new List<NewsDesc>();

        public PopupDesc popup;
    }

    public class NewsDesc : NamedResource
    {
        public TalviNia.LocString title = new TalviNia.LocString();
        public TalviNia.LocString body = new TalviNia.LocString();
        public bool showOnce;

        [XmlElement("condition")]
        public ConditionList conditions = new ConditionList();
    }

    /// <summary>
    /// Which supply cache type (a CarnTxUtil.SupplyCacheType value) a wargear stands for.
    /// </summary>
    public class SupplyCacheTypeLink
    {
        public string wargearName = string.Empty;
        public int type;
    }

    /// <summary>
    /// A platform achievement and the quest that tracks it.
    /// </summary>
    public class AchievementQuestLookup
    {
        public string googleID = string.Empty;
        public string questReference = string.Empty;
    }

    /// <summary>
    /// Jump tunings ("up", "down"...) a lob movement picks from by context.
    /// </summary>
    public class MovementLobTuning : NamedResource
    {
        [XmlElement("movementLob")]
        public List<MovementLob> movementLobList = new List<MovementLob>();

        [XmlElement("lobSequence")]
        public List<LobSequenceData> lobSequences = new List<LobSequenceData>();

        public class MovementLob
        {
            public string context = string.Empty;
            public bool fixedHeight;
            public float height;
            public float maxSwipeSpeed = 1.0f;
            public float jumpMaxSpeedCutOff;
            public bool jumpPackEnable;
            public float jumpPackAcceleration;
            public float jumpPackMaxVelocity;
            public float jumpPackMaxHeight;
            public float jumpPackMaxHeightCutoff;
            public float jumpPackMaxSpeedCutOff;
        }

        public class LobSequenceData
        {
            public string context = string.Empty;
        }

        /// <summary>
        /// The tuning for a context (the first one when none matches) and its sequence steps.
        /// </summary>
        public void Execute(string context, out MovementLob settings, out List<LobSequenceData> sequence)
        {
            settings = movementLobList.Find(m => m.context == context);
            if (settings == null && movementLobList.Count > 0)
                settings = movementLobList[0];
            sequence = lobSequences.FindAll(s => s.context == context);
        }
    }

    /// <summary>
    /// How a flyer hovers over the ground.
    /// </summary>
    public class MovementHover : NamedResource
    {
        public float groundHeightOffset;
        public float amplitude;
        public float noise;
        public float speed;
    }
}

namespace Rules.StarRewards
{
    /// <summary>
    /// The loot (by name) a player gets for reaching a number of campaign stars.
    /// </summary>
    public class StarReward : NamedResource
    {
        public int stars;
        public string loot = string.Empty;
    }
}
