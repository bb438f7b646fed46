using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GARLETOR;
using TalviNia;

namespace Rules
{
    /// <summary>
    /// A place on the campaign map with its missions. Its id is what the server knows it by
    /// (LevelProgress.levelID).
    /// </summary>
    public class Node : NamedResource
    {
        public LocString locName = new LocString();
        public LocString locDescription = new LocString();
        public string map = string.Empty;
        public string location = string.Empty;
        public string availableTexture = string.Empty;
        public Tags tags = new Tags();
        public bool hideWhenUnavailable;
        public bool anyMissionCompletes;
        public int state;

        [XmlElement("condition")]
        public ConditionList conditions = new ConditionList();

        public ConditionList showConditions = new ConditionList();
        public ConditionList completionConditions = new ConditionList();

        [XmlElement("mission")]
        public List<Mission> missionList = new List<Mission>();

        [XmlElement("cost")]
        public List<KeyValue> costs = new List<KeyValue>();

        [XmlElement("nextNodeLocation")]
        public List<string> nextNodeLocations = new List<string>();

        /// <summary>
        /// The level a mission is played at on a challenge: its scene's level plus the challenge's
        /// modifier.
        /// </summary>
        public int GetMissionDifficultyLevel(int missionIndex, int challengeIndex)
        {
            Mission mission = missionList[missionIndex];
            Scene scene = RulesManager.instance.GetByName<Scene>(mission.content);
            return scene.level + mission.challengeList[challengeIndex].missionLevelModifier;
        }
    }

    /// <summary>
    /// A mission of a node: the scene it plays (content) and its challenges (difficulties).
    /// </summary>
    public class Mission : NamedResource
    {
        public LocString locName = new LocString();
        public LocString locDescription = new LocString();
        public string type = string.Empty;
        public string content = string.Empty;
        public Tags tags = new Tags();
        public bool repeatable;
        public int cooldown;
        public bool enableClickOnCooldown;

        [XmlElement("condition")]
        public ConditionList conditions = new ConditionList();

        [XmlElement("data")]
        public KeyValueData data = new KeyValueData("mission", "data");

        [XmlElement("challenge")]
        public List<Challenge> challengeList = new List<Challenge>();

        [XmlElement("gameMode")]
        public List<GameMode> gameModeList = new List<GameMode>();
    }

    /// <summary>
    /// A difficulty of a mission: a level offset, its gameplay modifiers, the rewards it gives and
    /// the chances of elite enemies.
    /// </summary>
    public class Challenge
    {
        public LocString locName = new LocString();
        public Tags tags = new Tags();
        public int missionLevelModifier;
        public int eliteNumberChance;
        public Loot eliteEnemyChance = new Loot();
        public Loot gameplay;
        public Loot rewards;

        [XmlElement("data")]
        public KeyValueData data = new KeyValueData("challenge", "data");

        [XmlElement("challengeGameplay")]
        public List<ChallengeGameplay> gameplayList = new List<ChallengeGameplay>();

        /// <summary>
        /// The gameplay modifiers of a run of this challenge: all of its own, or those rolled from
        /// its gameplay loot (modifier names) when it has one.
        /// </summary>
        public List<ChallengeGameplay> GenerateGameplay(object target)
        {
            List<ChallengeGameplay> result = new List<ChallengeGameplay>();
            if (gameplay == null)
            {
                result.AddRange(gameplayList);
                return result;
            }
            List<string> names = gameplay.Execute(RulesManager.instance.callbacks.GetCurrentMissionLevel(), target);
            for (int i = 0; i < names.Count; i++)
            {
                ChallengeGameplay modifier = RulesManager.instance.GetByName<ChallengeGameplay>(names[i]);
                if (modifier != null)
                    result.Add(modifier);
            }
            return result;
        }

        /// <summary>
        /// The rewards of the challenge at a level, rolled from the mission's id, so the rewards
        /// shown before the mission are those given after it.
        /// </summary>
        public List<Reward> GenerateRewards(int missionID, int level, object target)
        {
            if (rewards == null)
                return new List<Reward>();
            return Reward.Generate(rewards, level, target, new GARLETORRandom(missionID));
        }
    }

    /// <summary>
    /// A gameplay modifier of a challenge: statuses for the player and for enemies.
    /// </summary>
    public class ChallengeGameplay : NamedResource
    {
        public LocString locName = new LocString();
        public LocString locDescription = new LocString();
        public IconInfo icon = new IconInfo();

        [XmlElement("data")]
        public KeyValueData data = new KeyValueData("challengeGameplay", "data");

        [XmlElement("playerStatus")]
        public List<Status> playerStatuses = new List<Status>();

        [XmlElement("enemyStatus")]
        public List<Status> enemyStatuses = new List<Status>();

        public List<string> GetRulesLocDescriptions(object target, int level)
        {
            List<string> descriptions = new List<string>();
            if (!string.IsNullOrEmpty(locDescription.id))
                descriptions.Add(RulesManager.instance.callbacks.GetLocalizedStringByLocID(locDescription.id));
            for (int i = 0; i < playerStatuses.Count; i++)
                playerStatuses[i].GetRulesLocDescriptions(level, descriptions);
            for (int i = 0; i < enemyStatuses.Count; i++)
                enemyStatuses[i].GetRulesLocDescriptions(level, descriptions);
            return descriptions;
        }
    }

    /// <summary>
    /// How a mission is played: the gameplay scene, the match type the server is told, who spawns
    /// where. challengeIndex -1 plays the challenge the player picked.
    /// </summary>
    public class GameMode : NamedResource
    {
        public Tags tags = new Tags();
        public int challengeIndex = -1;
        public string gameplayScreen = string.Empty;
        public string matchType = string.Empty;

        [XmlElement("condition")]
        public ConditionList conditions = new ConditionList();

        [XmlElement("playerSpawn")]
        public List<PlayerSpawn> playerSpawnList = new List<PlayerSpawn>();
    }

    /// <summary>
    /// A player put in a level: the object to spawn, the spawn node tag, its team and statuses.
    /// </summary>
    public class PlayerSpawn
    {
        public string player = string.Empty;
        public string spawner = string.Empty;
        public string location = string.Empty;
        public AllegianceTeam allegiance = AllegianceTeam.Team1;

        [XmlElement("status")]
        public List<Status> statusList = new List<Status>();

        [XmlElement("eventTrigger")]
        public List<EventTriggerAgent> eventTriggerList = new List<EventTriggerAgent>();
    }

    /// <summary>
    /// Team bits: objects that share a bit are allies, and an object's Unity tag is its team's
    /// name.
    /// </summary>
    [Flags]
    public enum AllegianceTeam : uint
    {
        Team1 = 1 << 0,
        Team2 = 1 << 1,
        Team3 = 1 << 2,
        Team4 = 1 << 3,
        Team5 = 1 << 4,
        Team6 = 1 << 5,
        Team7 = 1 << 6,
        Team8 = 1 << 7,
    }

    /// <summary>
    /// A level's storyboard: its prefab groups by layer, its look (fog, sky, clip plane) and its
    /// starting level; levelIncrease is added each time a layer moves on to another group.
    /// </summary>
    public class Scene : NamedResource
    {
        public int level;
        public float levelIncrease;
        public int seed;
        public int preloadCount;
        public float farClipPlane = -1.0f;
        public float fogStart;
        public float fogEnd;
        public string fogColor = "0,0,0,1";
        public SkyboxInfo skybox;
        public MusicTrigger musicTrigger;

        [XmlElement("data")]
        public KeyValueData data = new KeyValueData("scene", "data");

        [XmlElement("playerStatus")]
        public List<Status> playerStatuses = new List<Status>();

        [XmlElement("prefabGroup")]
        public List<PrefabGroup> prefabGroups = new List<PrefabGroup>();

        [NonSerialized]
        private GARLETORRandom rand;

        public GARLETORRandom Rand
        {
            get
            {
                if (rand == null)
                    ResetRandomSeed();
                return rand;
            }
        }

        public void ResetRandomSeed()
        {
            rand = new GARLETORRandom(seed != 0 ? seed : Environment.TickCount);
        }

        public void Reset()
        {
            for (int i = 0; i < prefabGroups.Count; i++)
                prefabGroups[i].Reset();
        }

        public List<PrefabGroupLayer> GetLayers()
        {
            List<PrefabGroupLayer> layers = new List<PrefabGroupLayer>();
            for (int i = 0; i < prefabGroups.Count; i++)
            {
                if (!layers.Contains(prefabGroups[i].layer))
                    layers.Add(prefabGroups[i].layer);
            }
            return layers;
        }

        /// <summary>
        /// The scene nodes of one layer, in the order the level shows them.
        /// </summary>
        public List<SceneNodeDescription> ExecuteLayer(PrefabGroupLayer layer)
        {
            List<SceneNodeDescription> nodes = new List<SceneNodeDescription>();
            for (int i = 0; i < prefabGroups.Count; i++)
            {
                if (prefabGroups[i].layer == layer)
                    prefabGroups[i].Execute(nodes, Rand, null, null);
            }
            return nodes;
        }

        public List<string> GetStringListOfAllAssets()
        {
            List<string> assets = new List<string>();
            for (int i = 0; i < prefabGroups.Count; i++)
            {
                foreach (Prefab prefab in prefabGroups[i].prefabs)
                {
                    if (!assets.Contains(prefab.name))
                        assets.Add(prefab.name);
                }
            }
            return assets;
        }
    }

    public class SkyboxInfo
    {
        public string texture = string.Empty;
    }

    /// <summary>
    /// One scene node of a level: the prefab it is built from and the group that chose it.
    /// </summary>
    public class SceneNodeDescription
    {
        public string prefabName;
        public PrefabGroup prefabGroupPointer;
    }

    /// <summary>
    /// A level prefab a group can choose, with its weight for RANDOM order.
    /// </summary>
    public class Prefab : NamedResource
    {
        public float weight = 1.0f;
    }

    /// <summary>
    /// Level prefabs of one layer, chosen count at a time (all of them if count is 0; a negative
    /// count chooses -count each time the level asks again), in order or at random, with the
    /// spawn and camera policies and music of their stretch of level.
    /// </summary>
    public class PrefabGroup : NamedResource
    {
        public PrefabGroupLayer layer;
        public PrefabOrderType order;
        public int count;
        public Tags tags = new Tags();
        public MusicTrigger musicTrigger;

        [XmlElement("prefab")]
        public List<Prefab> prefabs = new List<Prefab>();

        [XmlElement("spawnPolicy")]
        public List<SpawnPolicy> instanceSpawnPolicyList = new List<SpawnPolicy>();

        [XmlElement("cameraPolicy")]
        public List<CameraPolicy> cameraPolicyList = new List<CameraPolicy>();

        [NonSerialized]
        private int next;

        public void Reset()
        {
            next = 0;
        }

        public void Execute(List<SceneNodeDescription> output, GARLETORRandom rand, object source, object target)
        {
            if (prefabs.Count == 0)
                return;
            int picks = count == 0 ? prefabs.Count : Math.Abs(count);
            for (int n = 0; n < picks; n++)
            {
                Prefab prefab = order == PrefabOrderType.RANDOM ? PickRandom(rand) : prefabs[next++ % prefabs.Count];
                SceneNodeDescription node = new SceneNodeDescription();
                node.prefabName = prefab.name;
                node.prefabGroupPointer = this;
                output.Add(node);
            }
        }

        private Prefab PickRandom(GARLETORRandom rand)
        {
            float total = 0.0f;
            for (int i = 0; i < prefabs.Count; i++)
                total += prefabs[i].weight;
            float pick = rand.Range(0.0f, total);
            for (int i = 0; i < prefabs.Count - 1; i++)
            {
                pick -= prefabs[i].weight;
                if (pick < 0.0f)
                    return prefabs[i];
            }
            return prefabs[prefabs.Count - 1];
        }
    }

    /// <summary>
    /// What a spawner in a stretch of level spawns: objects rolled from spawnLoot, each wearing
    /// wargear rolled from equipmentLoot, at most maxSpawns times (0: no limit) and at least
    /// minDistance apart along the level.
    /// </summary>
    public class SpawnPolicy : NamedResource
    {
        public string spawner = string.Empty;
        public AllegianceTeam allegiance = AllegianceTeam.Team2;
        public float height;
        public float length;
        public float depth;
        public float levelModifier;
        public int maxSpawns;
        public float minDistance;
        public Loot spawnLoot;
        public Loot equipmentLoot;

        [NonSerialized]
        private int spawned;
        [NonSerialized]
        private float lastDistance = float.MinValue;

        public class SpawnResult
        {
            public Object obj;
            public List<string> loot;
        }

        public uint GetAllegianceMask()
        {
            return (uint)allegiance;
        }

        /// <summary>
        /// Ready for a level being loaded: nothing spawned yet, and the objects it spawns
        /// preloaded, as they spawn later in play.
        /// </summary>
        public void ResetInstanceValues()
        {
            spawned = 0;
            lastDistance = float.MinValue;
            if (spawnLoot != null)
            {
                foreach (string name in spawnLoot.GetEverything(null))
                    Utilities.LoadHelper.Preload(RulesManager.instance.GetByName<Object>(name));
            }
        }

        /// <summary>
        /// The objects to spawn now, or null when the spawner is spent or too close to its last
        /// spawn.
        /// </summary>
        public List<SpawnResult> Execute(Scene scene, float distance, int level)
        {
            if (spawnLoot == null || (maxSpawns > 0 && spawned >= maxSpawns) || distance - lastDistance < minDistance)
                return null;
            List<SpawnResult> results = new List<SpawnResult>();
            foreach (string name in spawnLoot.Execute(level, null, scene.Rand))
            {
                SpawnResult result = new SpawnResult();
                result.obj = RulesManager.instance.GetByName<Object>(name);
                result.loot = equipmentLoot != null ? equipmentLoot.Execute(level, null, scene.Rand) : new List<string>();
                if (result.obj != null)
                    results.Add(result);
            }
            spawned++;
            lastDistance = distance;
            return results;
        }
    }

    /// <summary>
    /// What the game knows of each level ahead of playing it (for scores): see SceneInfoDesc.
    /// </summary>
    public class SceneInfoData : NamedResource
    {
        [XmlElement("scene")]
        public List<SceneInfoDesc> sceneList = new List<SceneInfoDesc>();
    }

    /// <summary>
    /// A level's length, the characters in it (by object name, each with a count and an optional
    /// named condition) and its collectables.
    /// </summary>
    public class SceneInfoDesc
    {
        public string name = string.Empty;
        public float totalDistance;
        public float characterValue;
        public CharacterStatsList characterList = new CharacterStatsList();
        public CollectableInfoList collectableList = new CollectableInfoList();
    }

    public class CharacterStatsList
    {
        [XmlElement("character")]
        public List<CharacterStats> characterList = new List<CharacterStats>();
    }

    public class CharacterStats
    {
        public string name = string.Empty;
        public float numberInLevel;
        public string condition = string.Empty;
    }

    public class CollectableInfoList
    {
        [XmlElement("collectable")]
        public List<CollectableInfo> collectables = new List<CollectableInfo>();
    }

    public class CollectableInfo
    {
        public string name = string.Empty;
        public float numberInLevel;
    }
}
