/*
 * Holds the state of one play session: the selected campaign, node, mission and challenge (written
 * by GameModeManager when a match starts), the results of the current level, and the persistent
 * inventory model of the active character. Initialize loads the rarity colours and builds that
 * model, which later calls depend on. GetPercentDifficultyToContent and BestPossibleMissionScore
 * read its combat data, and GameModeManager copies its wargear. BestPossibleMissionTime and
 * BestPossibleMissionScore estimate par values from the scene infos of the current mission's
 * scene, or from mission data when none are found, and cache each result for the life of this
 * object.
 */
using Audio;
using carnage.common.services.carnmatch;
using online.common.services.itemtx;
using GARLETOR;
using TalviNia;
using TalviNia.Tags;
using Rules;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Utilities;

public class SessionData
{
	public SessionData.Cooldowns cooldowns = new SessionData.Cooldowns();
	public string currentSceneName = string.Empty;
	public string sceneDefinitionName;
	public bool DEBUG_LoopLevel;
	public SessionData.LevelResultsData levelResultsData = new SessionData.LevelResultsData();
	public SessionData.LevelSetupData levelSetupData = new SessionData.LevelSetupData();
	public SessionData.FriendChallengeData friendChallengeData = new SessionData.FriendChallengeData();
	public bool GoToCharaterScreenFromResultsScreen;
	public float targetRecord;
	public int SkipCampaignMapNum = -1;
	public string selectedCampaign = "ForgeWorld";
	public string selectedFloor = "ImperialRuins";
	/// <summary>
	/// Per character name, the node focused on each campaign floor, indexed by floor number and
	/// filled by VerifyFocusNode.
	/// </summary>
	private Dictionary<string, Dictionary<int, Node>> focusedNodeOnMap = new Dictionary<string, Dictionary<int, Node>> ();
	public SessionData.ChallengeData challengerData = new SessionData.ChallengeData();
	public int currentNodeID = -1;
	public Dictionary<string, object> missionNodes = new Dictionary<string, object>();
	public Campaign currentCampaign;
	public Node currentNode;
	public Mission currentMission;
	public Challenge currentChallenge;
	public List<ChallengeGameplay> currentChallengeGameplay;
	public Scene currentScene;
	public int currentChallengeIndex;
	public List<StoreItem> wargearRewards = new List<StoreItem>();
	public bool leftCampaignToPlayGame;
	public int characterLevelPreMission;
	public bool CompletedLevelStarsChanged;
	public int LastCompletedLevelPreviousStars;
	public int swrveLastCampaignLevelSent;
	public string PurchaseScreenInitialCategory = string.Empty;
	public ComponentAccessor InventoryPlayerObject;
	public RarityFrameColors rarityColors;
	public bool needAllCharactersLoaded;
	public CompanionChoiceInfo CustomCompanionChoice;
	/// <summary>
	/// Spawn position used whenever SetInventoryPlayer creates the inventory model.
	/// </summary>
	private readonly Vector3 defaultInventoryPlayerPosition = new Vector3 (100f, 100f, 0f);
	/// <summary>
	/// Best times keyed by scene id. Nothing here clears them, so each scene's time is computed
	/// only once per SessionData.
	/// </summary>
	private Dictionary<int, float> cachedBestPossibleTimes = new Dictionary<int, float>();
	/// <summary>
	/// Best scores keyed by scene name followed by the challenge's level modifier; like the times,
	/// they are kept for the life of this object.
	/// </summary>
	private Dictionary<string, float> cachedBestPossibleScores = new Dictionary<string, float>();

	public SessionData ()
	{
	}

	/// <summary>
	/// Loads the rarity frame colours (if the prefab is missing, rarityColors stays null) and
	/// sets up the inventory model of the active character.
	/// </summary>
	public void Initialize ()
	{
		string activeCharacterName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
		GameObject gameObject = (GameObject)Resources.Load("Prefabs/RarityFrameColors");
		if (gameObject != null)
			this.rarityColors = gameObject.GetComponent<RarityFrameColors>();
		this.SetInventoryPlayer(activeCharacterName);
	}

	/// <summary>
	/// DestroyImmediate makes the old model compare equal to null at once, so SetInventoryPlayer
	/// spawns a fresh one for the new character instead of reusing it.
	/// </summary>
	public ComponentAccessor SwitchInventoryPlayer (string objectName)
	{
		if (this.InventoryPlayerObject != null)
			UnityEngine.Object.DestroyImmediate(this.InventoryPlayerObject.go);
		return this.SetInventoryPlayer (objectName);
	}

	/// <summary>
	/// Spawns the model only when none exists. Team tag, level, experience and equipment are then
	/// reapplied from the online client on every call, so calling it on an existing model refreshes
	/// that model to the active character's server state. objectName chooses the rules definition
	/// only when spawning.
	/// </summary>
	private ComponentAccessor SetInventoryPlayer (string objectName)
	{
		Rules.Object definition = Rules.RulesManager.Instance().GetByName<Rules.Object>(objectName, true);
		if (this.InventoryPlayerObject == null || this.InventoryPlayerObject.go == null)
		{
			// The spawned model keeps its rules events inactive and gets a tag marking it as the
			// character model.
			this.InventoryPlayerObject = ComponentAccessor.GetAccessor (WorldObjectHelpers.SpawnObject (null, "InventoryPlayer", definition, this.defaultInventoryPlayerPosition, Quaternion.identity));
			this.InventoryPlayerObject.DontDestroyOnLoad = true;
			this.InventoryPlayerObject.go.GetComponent<RulesGameEvents>().IsActive = false;
			RagTag ragTag = this.InventoryPlayerObject.go.AddComponent<RagTag>();
			ragTag.tagID = "Character Model";
			ragTag.RefreshTag (false);
		}
		this.InventoryPlayerObject.go.tag = Rules.AllegianceTeam.Team1.ToString();
		UnityEngine.Object.DontDestroyOnLoad(this.InventoryPlayerObject.go);
		CombatData combatData = this.InventoryPlayerObject.combatData;
		// Recorded before the server level is applied, so it holds the model's own level at this
		// point.
		this.characterLevelPreMission = combatData.m_level;
		// Level and experience are overwritten only by positive server values; a zero keeps the
		// model's current values.
		if (CarnageOnlineManager.Instance.Client.ActiveCharacterLevel > 0)
			combatData.LevelSet(CarnageOnlineManager.Instance.Client.ActiveCharacterLevel);
		if (CarnageOnlineManager.Instance.Client.ActiveCharacterExp > 0.0)
			combatData.m_exp = CarnageOnlineManager.Instance.Client.ActiveCharacterExp;
		List<WargearManager.WargearData> wargearDataList = new List<WargearManager.WargearData>();
		ComponentAccessor playerAccessor = ComponentAccessor.GetAccessor(this.InventoryPlayerObject.go);
		foreach (ItemInstanceDTO equippedItem in CarnageOnlineManager.Instance.Client.GetActiveCharacterEquippedItems())
		{
			Rules.Wargear wargear = equippedItem.GetWargear();
			wargearDataList.Add(new WargearManager.WargearData(wargear.name, equippedItem.level, equippedItem.GetMaxLevel(), UtilityExtensions.GetAugmentors(equippedItem)));
			Debug.Log("Wearing " + wargear.name);
		}
		WargearManager component = playerAccessor.go.GetComponent<WargearManager>();
		// Equipment is cleared before equipping so items from an earlier character or state do not
		// remain. The combined model is then rebuilt to show the new gear.
		component.ClearEquipment();
		component.EquipWargear(wargearDataList);
		playerAccessor.characterManager.BuildCombinedModel();
		return this.InventoryPlayerObject;
	}

	/// <summary>
	/// Looks up each asset of the current mission's scene by the last segment of its path; for
	/// example, Levels/Ruins/RoomA is looked up as RoomA. Assets with no scene info are skipped, so
	/// the list can be empty. currentMission must be set.
	/// </summary>
	public List<SceneInfoDesc> GetCurrentSceneInfoList ()
	{
		Scene scene = RulesManager.Instance().GetByName<Scene>(this.currentMission.content, true);
		List<string> stringListOfAllAssets = scene.GetStringListOfAllAssets();
		List<SceneInfoDesc> sceneInfoDescList = new List<SceneInfoDesc>();
		int index = 0;
		for (int count = stringListOfAllAssets.Count; index < count; ++index)
		{
			string[] strArray = stringListOfAllAssets[index].Split('/');
			SceneInfoDesc sceneInfoDesc = Singleton<SceneInfoManager>.Instance.Find(strArray[strArray.Length - 1]);
			if (sceneInfoDesc != null)
				sceneInfoDescList.Add(sceneInfoDesc);
		}
		return sceneInfoDescList;
	}

	/// <summary>
	/// Sums the distances of the scene infos. When none are found it returns 0.1 rather than 0.
	/// </summary>
	public float GetCurrentMissionTotalDistance ()
	{
		Scene scene = RulesManager.Instance().GetByName<Scene>(this.currentMission.content, true);
		List<SceneInfoDesc> currentSceneInfoList = this.GetCurrentSceneInfoList();
		if (currentSceneInfoList.Count > 0)
		{
			float distance = 0.0f;
			int index = 0;
			for (int count = currentSceneInfoList.Count; index < count; ++index)
			{
				SceneInfoDesc sceneInfoDesc = currentSceneInfoList[index];
				distance += sceneInfoDesc.totalDistance;
			}
			return distance;
		}
		return 0.1f;
	}

	/// <summary>
	/// For each scene info, the par time adds distance times seconds per distance, the extra time
	/// of every listed character matched by name in the tuning scores (first match only), and the
	/// info's character value times time per value. For 200 distance at 0.5, two matched characters
	/// at 3 seconds each and value 10 at 0.2, that gives 100 + 6 + 2 = 108. Without scene infos,
	/// the mission's scoreTime is used, or 0 when it is missing or unparsable.
	/// </summary>
	public float BestPossibleMissionTime ()
	{
		Scene scene = RulesManager.Instance().GetByName<Scene>(this.currentMission.content, true);
		if (this.cachedBestPossibleTimes.ContainsKey(scene.id))
			return this.cachedBestPossibleTimes[scene.id];
		List<SceneInfoDesc> currentSceneInfoList = this.GetCurrentSceneInfoList();
		float bestTime = 0.0f;
		GameTuningData gameTuningData = GameTuningData.Get();
		if (currentSceneInfoList.Count > 0)
		{
			int index1 = 0;
			for (int count1 = currentSceneInfoList.Count; index1 < count1; ++index1)
			{
				SceneInfoDesc sceneInfoDesc = currentSceneInfoList[index1];
				bestTime += sceneInfoDesc.totalDistance * gameTuningData.scoreData.secondsPerDistance;
				int index2 = 0;
				for (int count2 = sceneInfoDesc.characterList.characterList.Count; index2 < count2; ++index2)
				{
					CharacterStats characterStats = sceneInfoDesc.characterList.characterList[index2];
					int index3 = 0;
					for (int count3 = gameTuningData.scoreData.characterScores.Count; index3 < count3; ++index3)
					{
						CharacterScore characterScore = gameTuningData.scoreData.characterScores[index3];
						if (characterStats.name == characterScore.character)
						{
							bestTime += characterScore.extraTime;
							break;
						}
					}
				}
				bestTime += sceneInfoDesc.characterValue * gameTuningData.scoreData.timeFromValue;
			}
		}
		else
		{
			float result = 0.0f;
			// Parsed with the invariant culture so a decimal point reads the same under every
			// device locale.
			float.TryParse(this.currentMission.data.GetMaybe("scoreTime"), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
			bestTime += result;
		}
		this.cachedBestPossibleTimes.Add(scene.id, bestTime);
		return bestTime;
	}

	/// <summary>
	/// Makes sure the character has one entry per floor, and only fills the missing ones in if
	/// CampaignFloorManager exists. Without it the map stays empty, and the Get/Set calls below
	/// will throw on any floor index.
	/// </summary>
	private void VerifyFocusNode(string character)
	{
		if (!this.focusedNodeOnMap.ContainsKey (character)) {
			this.focusedNodeOnMap [character] = new Dictionary<int, Node> ();
		}
		if (CampaignFloorManager.Instance != null) {
			for (int i = 0; i < CampaignFloorManager.Instance.m_floorPrefabs.Length; ++i) {
				if (!this.focusedNodeOnMap [character].ContainsKey (i)) {
					this.focusedNodeOnMap [character].Add (i, null);
				}
			}
		}
	}

	/// <summary>
	/// Reading needs the floor key to exist, and VerifyFocusNode adds floor keys only when the
	/// floor manager is present.
	/// </summary>
	public Node GetFocusMapNode(string character, int floor)
	{
		this.VerifyFocusNode (character);
		return this.focusedNodeOnMap [character] [floor];
	}

	/// <summary>
	/// Assignment through the indexer adds the floor key when it is missing, so writing works even
	/// when VerifyFocusNode could not fill in the floors.
	/// </summary>
	public void SetFocusMapNode(string character, int floor, Node node)
	{
		this.VerifyFocusNode (character);
		this.focusedNodeOnMap [character] [floor] = node;
	}

	/// <summary>
	/// Returns -1 when no mission with content is selected. The challenge defaults to the session's
	/// current one, and the mission level is the scene's level plus the challenge's modifier. Each
	/// scene info adds its progression-scaled character value to the score and its character value
	/// times (level + 1) to the health bonus; for example, value 10 at level 4 adds 50. Each listed
	/// character adds count times its value plus its creation loot's value, times the kill
	/// multiplier, and adds its scaled health to the bonus.
	/// </summary>
	public float BestPossibleMissionScore(Challenge challenge = null)
	{
		if (this.currentMission == null || string.IsNullOrEmpty(this.currentMission.content))
			return -1f;
		Scene scene = RulesManager.Instance().GetByName<Scene>(this.currentMission.content, true);
		if (challenge == null)
			challenge = Singleton<GameManager>.Instance.SessionData.currentChallenge;
		// For example, scene Ruins with modifier 2 gives the key Ruins2. The cached value ignores
		// later changes to the inventory model, even though conditions and loot are evaluated
		// against that model.
		string key = scene.name + challenge.missionLevelModifier.ToString();
		if (this.cachedBestPossibleScores.ContainsKey(key))
			return this.cachedBestPossibleScores[key];
		int missionLevel = scene.level + challenge.missionLevelModifier;
		List<SceneInfoDesc> currentSceneInfoList = this.GetCurrentSceneInfoList();
		RulesManager rulesManager = RulesManager.Instance();
		// Wraps the inventory model and the mission level so that rules conditions and loot tables
		// are evaluated as they would be at this level.
		SessionData.LevelDataObject levelDataObject = new SessionData.LevelDataObject(this.InventoryPlayerObject.go, missionLevel);
		float bestScore = 0.0f;
		float healthBonus = 0.0f;
		GameTuningData gameTuningData = GameTuningData.Get();
		if (currentSceneInfoList.Count > 0)
		{
			int index1 = 0;
			for (int count1 = currentSceneInfoList.Count; index1 < count1; ++index1)
			{
				SceneInfoDesc sceneInfoDesc = currentSceneInfoList[index1];
				bestScore += Singleton<GameManager>.Instance.ProgressionScale(sceneInfoDesc.characterValue, missionLevel, null);
				healthBonus += sceneInfoDesc.characterValue + sceneInfoDesc.characterValue * missionLevel;
				int index2 = 0;
				for (int count2 = sceneInfoDesc.characterList.characterList.Count; index2 < count2; ++index2)
				{
					CharacterStats characterStats = sceneInfoDesc.characterList.characterList[index2];
					// Characters whose condition fails are left out of both the score and the
					// health bonus.
					if (!string.IsNullOrEmpty(characterStats.condition))
					{
						ConditionList conditionList = rulesManager.GetByName<ConditionList>(characterStats.condition, true);
						if (!conditionList.Evaluate("BestPossibleMissionScore", levelDataObject, levelDataObject))
							continue;
					}
					Rules.Object character = rulesManager.GetByName<Rules.Object>(characterStats.name, true);
					float killValue = character.CalculateValue(missionLevel);
					if (character.lootOnCreation != null)
					{
						List<string> stringList = character.lootOnCreation.Execute(missionLevel, levelDataObject, null, 0);
						int index3 = 0;
						for (int count3 = stringList.Count; index3 < count3; ++index3)
						{
							Wargear loot = rulesManager.GetByName<Wargear>(stringList[index3], true);
							killValue += loot.CalculateValue(missionLevel);
						}
					}
					bestScore += characterStats.numberInLevel * killValue * gameTuningData.scoreData.killMultiplier;
					healthBonus += Singleton<GameManager>.Instance.ProgressionScale(character.health, missionLevel, null);
				}
			}
		}
		else
		{
			// Without scene infos, the mission data's enemyScoreValue and enemyScoreHealthValue
			// are used instead, each 0 when missing or unparsable. The enemy value counts once
			// unscaled and once scaled and multiplied by the kill multiplier.
			float enemyScoreValue = 0.0f;
			float.TryParse(this.currentMission.data.GetMaybe("enemyScoreValue"), NumberStyles.Float, CultureInfo.InvariantCulture, out enemyScoreValue);
			float enemyScoreHealthValue = 0.0f;
			float.TryParse(this.currentMission.data.GetMaybe("enemyScoreHealthValue"), NumberStyles.Float, CultureInfo.InvariantCulture, out enemyScoreHealthValue);
			float enemyScore = enemyScoreValue + Singleton<GameManager>.Instance.ProgressionScale(enemyScoreValue, missionLevel, null) * gameTuningData.scoreData.killMultiplier;
			bestScore += enemyScore;
			healthBonus += Singleton<GameManager>.Instance.ProgressionScale(enemyScoreHealthValue, missionLevel, null);
		}
		// The health bonus is added to the score only when it is positive.
		if (healthBonus > 0.0)
			bestScore += healthBonus;
		this.cachedBestPossibleScores.Add(key, bestScore);
		return bestScore;
	}

	/// <summary>
	/// Ratio of the model's base value, scaled to contentLevel, to its total value. GameModeManager
	/// samples the fireteam difficulty graph with this ratio. It needs the inventory model set up
	/// by Initialize.
	/// </summary>
	public float GetPercentDifficultyToContent (int contentLevel)
	{
		CombatData combatData = this.InventoryPlayerObject.combatData;
		return Singleton<GameManager>.Instance.ProgressionScale(combatData.GetBaseValue(), contentLevel, null) / combatData.GetTotalValue();
	}

	public class Cooldowns
	{
		public DateTime campaignRefreshCooldown;
	}

	public class FriendChallengeData
	{
		public SessionData.FriendChallengeData.UserData user1 = new SessionData.FriendChallengeData.UserData();
		public SessionData.FriendChallengeData.UserData user2 = new SessionData.FriendChallengeData.UserData();
		public ChallengeTracks.TrackData trackSelected;
		public int challengeID;
		public bool matchGear;
		public bool sendChallenge;
		public string ghostData;
		public online.common.services.UserInfo winnerResults;
		public bool claimReward;
		public bool errorSending;

		public class UserData
		{
			private online.common.services.UserInfo user;
			public int rating;
			public float? time;
			public List<string> gear;
		}
	}

	public class ChallengeData
	{
		public int score = 100;
		public List<string> challengers = new List<string>();
		public int challengeID;
		public bool claimReward;
	}

	public class LevelResultsData
	{
		public long levelScore;
		public int levelBestScore;
		public long killScore;
		public long silverPickupScore;
		public int timeScore;
		public int levelStars;
		public float levelTime;
		public int levelKills;
		public int respawnCount;
		public int deathCount;
		public int envDeathCount;
		public int enemyDeathCount;
		public float levelDamageDone;
		public float levelDamageTaken;
		public float levelDamageBlocked;
		public float levelRangeDamage;
		public float levelMeleeDamage;
		public float missionLevel;
		public SessionData.LevelResultsData.StatTracker m_rangedStats = new SessionData.LevelResultsData.StatTracker();
		public SessionData.LevelResultsData.StatTracker m_meleeStats = new SessionData.LevelResultsData.StatTracker();
		public float levelRewardCurrency;
		public float levelRewardCurrencyFromKills;
		public List<StoreItem> levelLootRewards = new List<StoreItem>();
		public Dictionary<string, int> pickedUpBoosts = new Dictionary<string, int>();
		public Dictionary<string, int> usedBoosts = new Dictionary<string, int>();
		public bool unlockedFireTeamMission;
		public bool setBestScore;
		public bool isLevelCompleted;
		public bool isRestartingLevel;
		public bool hasLevelStarted;

		/// <summary>
		/// Resets the level counters, and GameModeManager calls it when starting a match. It also
		/// empties the shared temporarily acquired wargear list of the rules callbacks. The boost
		/// counters are seeded with grenade, rage and healthPack at 0, so those keys exist for
		/// reading or incrementing through the indexer.
		/// </summary>
		public void Clear ()
		{
			this.levelScore = 0L;
			this.levelBestScore = 0;
			this.killScore = 0L;
			this.silverPickupScore = 0L;
			this.timeScore = 0;
			this.levelStars = 0;
			this.levelTime = 0.0f;
			this.levelKills = 0;
			this.respawnCount = 0;
			this.deathCount = 0;
			this.envDeathCount = 0;
			this.enemyDeathCount = 0;
			this.levelDamageDone = 0.0f;
			this.levelDamageTaken = 0.0f;
			this.levelRangeDamage = 0.0f;
			this.levelMeleeDamage = 0.0f;
			this.missionLevel = 0.0f;
			this.levelRewardCurrency = 0.0f;
			this.levelRewardCurrencyFromKills = 0.0f;
			this.levelLootRewards.Clear();
			RulesSystemCallbacks.temporarilyAquiredWargear.Clear();
			this.m_meleeStats.killsByCreatureType.Clear();
			this.m_meleeStats.damageByCreatureType.Clear();
			this.m_rangedStats.killsByCreatureType.Clear();
			this.m_rangedStats.damageByCreatureType.Clear();
			this.setBestScore = false;
			this.unlockedFireTeamMission = false;
			this.isLevelCompleted = false;
			this.isRestartingLevel = false;
			this.pickedUpBoosts.Clear();
			this.pickedUpBoosts.Add("grenade", 0);
			this.pickedUpBoosts.Add("rage", 0);
			this.pickedUpBoosts.Add("healthPack", 0);
			this.usedBoosts.Clear();
			this.usedBoosts.Add("grenade", 0);
			this.usedBoosts.Add("rage", 0);
			this.usedBoosts.Add("healthPack", 0);
		}

		public class StatTracker
		{
			public Dictionary<string, int> killsByCreatureType = new Dictionary<string, int>();
			public Dictionary<string, int> damageByCreatureType = new Dictionary<string, int>();
		}
	}

	public class LevelSetupData
	{
		public bool usingRestXPBoost;
	}

	/// <summary>
	/// Context object passed to rules conditions and loot execution: the player object and the
	/// level to evaluate at.
	/// </summary>
	public class LevelDataObject
	{
		public GameObject playerGameObject;
		public int level;

		public LevelDataObject(GameObject playerRef, int desiredLevel)
		{
			this.playerGameObject = playerRef;
			this.level = desiredLevel;
		}
	}
}
