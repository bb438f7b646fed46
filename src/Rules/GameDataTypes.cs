/*
 * Maps the top-level elements of a game-data XML file onto public lists, so that XmlSerializer can
 * read every kind of definition into one object. Each field takes one element name, and every
 * matching sibling element is appended to that field's list in document order. There is no wrapper
 * element around the items. Many fields also carry NoCopyChange next to their XmlElement tag. The
 * class is abstract, so only a derived type can be created and serialized.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Rules
{
	/// <summary>
	/// Adding a new kind of definition means adding another field here with its own XmlElement
	/// name; the name must not already be used by another field.
	/// </summary>
	public abstract class GameDataTypes  // This class is a list of all things that should be able to be specified in an XML
	{
		/// <summary>
		/// Every list starts out empty rather than null. A file that has no elements of a given
		/// kind still leaves a usable empty list, so readers can loop over it without a null check.
		/// Duplicate entries are kept as they appear, since nothing here removes them.
		/// </summary>
		[XmlElement("validData")]
		public List<ValidData> validDataList = new List<ValidData>();

		[XmlElement("status")]
		public List<Status> statuses = new List<Status>();

		[XmlElement("statusGroup")]
		public List<StatusGroup> statusGroups = new List<StatusGroup>();

		[XmlElement("wargear")]
		public List<Wargear> wargears = new List<Wargear>();

        /// <summary>
        /// Element names are matched case-sensitively, so this field reads only lowercase
        /// "inputmapping" elements and skips "inputMapping".
        /// </summary>
        [XmlElement("inputmapping"), NoCopyChange]
        public List<InputMapping> inputmappings = new List<InputMapping>();

		[XmlElement("campaign")]
		public List<Campaign> campaigns = new List<Campaign>();

		[XmlElement("node")]
		public List<Node> nodes = new List<Node>();

		[XmlElement("mission")]
		public List<Mission> missions = new List<Mission>();

		[XmlElement("object")]
		public List<Rules.Object> objects = new List<Rules.Object>();

		/// <summary>
		/// Unlike its neighbours, this name starts with a capital letter. A file that writes
		/// "objectDesc" will not fill this list.
		/// </summary>
		[XmlElement("ObjectDesc")]
		public List<ObjectDesc> objectDescs = new List<ObjectDesc>();

		[XmlElement("resource"), NoCopyChange]
		public List<ResourceDesc> resources = new List<ResourceDesc>();

		[XmlElement("loot"), NoCopyChange]
		public List<Loot> loots = new List<Loot>();
        
		[XmlElement("augmentor"), NoCopyChange]
		public List<Augmentor> augmentors = new List<Augmentor>();

		[XmlElement("augmentorType"), NoCopyChange]
		public List<AugmentorType> augmentorTypes = new List<AugmentorType>();

		[XmlElement("requirement"), NoCopyChange]
		public List<LootRequirements> lootRequirements = new List<LootRequirements>();

		[XmlElement("spawnPolicy")]
		public List<SpawnPolicy> spawnPolicies = new List<SpawnPolicy>();

		[XmlElement("cameraPolicy")]
		public List<CameraPolicy> cameraPolicies = new List<CameraPolicy>();

		[XmlElement("prefab")]
		public List<Prefab> prefabs = new List<Prefab>();

		[XmlElement("prefabGroup")]
		public List<PrefabGroup> prefabGroups = new List<PrefabGroup>();

		[XmlElement("scene")]
		public List<Scene> scenes = new List<Scene>();

		[XmlElement("eventTriggerAgent")]
		public List<EventTriggerAgent> eventTriggers = new List<EventTriggerAgent>();

        /// <summary>
        /// Like "inputmapping", the names "vfxtrigger" and "sfxtrigger" are all lowercase, and the
        /// XML must match them exactly.
        /// </summary>
        [XmlElement("vfxtrigger"), NoCopyChange]
        public List<VFXTrigger> vfxTriggers = new List<VFXTrigger>();

        [XmlElement("sfxtrigger"), NoCopyChange]
        public List<SFXTrigger> sfxTriggers = new List<SFXTrigger>();

        [XmlElement("gameTuningData"), NoCopyChange]
        public List<GameTuningData> gameTuningDatas = new List<GameTuningData>();

        [XmlElement("colouredText"), NoCopyChange]
        public List<ColouredText> gameColours = new List<ColouredText>();

		[XmlElement("card")]
		public List<CardDef> cards = new List<CardDef>();
        
        [XmlElement("curveBehaviours"), NoCopyChange]
        public List<CurveBehaviourList> curveBehaviourLists = new List<CurveBehaviourList>();

		[XmlElement("curveBehaviour"), NoCopyChange]
		public List<CurveBehaviour> curveBehaviours = new List<CurveBehaviour>();
		
		[XmlElement("curve"), NoCopyChange]
		public List<CurveData> curves = new List<CurveData>();

		/// <summary>
		/// The item type comes from the TalviNia namespace. Its own serialization attributes decide
		/// what each "locEntry" holds.
		/// </summary>
		[XmlElement("locEntry"), NoCopyChange]
		public List<TalviNia.LocString> locEntries = new List<TalviNia.LocString>();

        [XmlElement("graph"), NoCopyChange]
        public List<Graph> graphs = new List<Graph>();

        [XmlElement("sfxAlter"), NoCopyChange]
		public List<SoundAlter> sfxAlters = new List<SoundAlter>();

		[XmlElement("musicTrigger"), NoCopyChange]
		public List<MusicTrigger> musicTriggers = new List<MusicTrigger>();
		
		[XmlElement("plantArtData"), NoCopyChange]
		public List<PlantArtData> plantArtDatas = new List<PlantArtData>();

		[XmlElement("popup")]
		public List<PopupDesc> popups = new List<PopupDesc>();

		[XmlElement("playerSpawn")]
		public List<PlayerSpawn> playerspawns = new List<PlayerSpawn>();

		/// <summary>
		/// This is the one field typed as ConditionList rather than List&lt;T&gt;. How repeated
		/// "condition" elements are gathered therefore depends on that type.
		/// </summary>
		[XmlElement("condition")]
		public ConditionList conditions = new ConditionList();

		[XmlElement("achievement"), NoCopyChange]
		public List<Achievement> achievementList = new List<Achievement>();

		[XmlElement("reward"), NoCopyChange]
		public List<RewardDescription> rewardsList = new List<RewardDescription>();

		[XmlElement("quest"), NoCopyChange]
		public List<QuestDescription> questsList = new List<QuestDescription>();

		[XmlElement("sceneInfoData"), NoCopyChange]
		public List<SceneInfoData> sceneInfoList = new List<SceneInfoData>();

		[XmlElement("boost"), NoCopyChange]
		public List<BoostDescription> boostList = new List<BoostDescription>();

		[XmlElement("news"), NoCopyChange]
		public List<NewsDesc> newsList = new List<NewsDesc>();
		
		[XmlElement("rating"), NoCopyChange]
        public List<Rating> ratingList = new List<Rating>();
        
		[XmlElement("gameMode"), NoCopyChange]
        public List<GameMode> gameModeList = new List<GameMode>();

		/// <summary>
		/// The element is named "eventData", but each item is read as a CarnageEventData.
		/// </summary>
		[XmlElement("eventData"), NoCopyChange]
		public List<CarnageEventData> eventDataList = new List<CarnageEventData>();
    }
}
