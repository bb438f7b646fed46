/*
 * Handles the level manager's game-specific callbacks for level start, completion and quit, scene
 * entry and exit, and player spawn. Completion and quit both take an end-of-match report from
 * MatchEventRecorder and pass it to achievements. Each then sends a match-outcome request through
 * LucyRequestDispatcher, and its success handler applies rewards and quest results. SpawnPlayer
 * builds and equips the character and applies statuses. SetupPlayer then subscribes to the
 * player's level-up, experience, death and scene-node events, which copy level and experience back
 * to the online client. Campaign completion writes per-level results into SessionData and scores
 * stars against the challenge's thresholds.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Rules;
using carnage.common.services.carnmatch;
using Utilities;
using online.common.services.matches;
using carnage.common.services.players;

public class LevelManagerCallbacks : CommonLevelManagerCallbacks
{
	public override void levelEvent_OnLevelComplete(Hashtable data)
	{
		var GameManagerInstance = GameManager.Instance;

		// When the debug loop flag is set, the same scene is reloaded, and no results or match
		// report are produced.
		if (GameManagerInstance.Debug.debugLoopLevel)
		{
			// hack for looping in single level
			GameManagerInstance.TransitionScene(GameManagerInstance.SessionData.currentSceneName, false);
		}
		else
		{
		    string missionName = null;
            // The mission name is optional in the event data: a missing key or a non-string value
            // leaves null, and CampaignLevelComplete then falls back to the current mission's
            // name.
            if (data.ContainsKey("missionName"))
            {
                missionName = data["missionName"] as string;
            }
			CampaignLevelComplete(missionName);
		}
	}

	/// <summary>
	/// Quitting counts as a drop: the report is marked not completed and is sent with a new, empty
	/// LevelProgress and a score of 0, rather than the character's stored progress for the node.
	/// </summary>
	public override void levelEvent_OnLevelQuit(Hashtable data)
	{

        var endOfMatchReport = MatchEventRecorder.Instance.GetEndOfMatchReport();
        endOfMatchReport.missionCompleted = false;

        var updatedLevelProgress = new LevelProgress();

        Achievements.ProcessEndOfMatch(endOfMatchReport, GameManager.Instance.SessionData.currentNodeID, (GameManager.Instance.SessionData.InventoryPlayerObject.go));

        // Under keepProgress, SessionData gets a new results record marked started but not
        // completed, for the current level.
        if (GameModeManager.Instance.ContainGameModeTag("keepProgress"))
		{
            var sessionData = GameManager.Instance.SessionData;
			SessionData.LevelResultsData LevelResultsData = new SessionData.LevelResultsData();
            sessionData.levelResultsData = LevelResultsData;
            var currentNode = sessionData.currentNode;
            var	m_missionNode = (currentNode != null) ? currentNode.id : 0;

            GameplayStatTracker m_gameplaystattracker = LevelManager.Instance.MainPlayer.go.GetComponent<GameplayStatTracker>();
			LevelResultsData.isLevelCompleted = false;
			LevelResultsData.hasLevelStarted = true;
			LevelResultsData.missionLevel	= LevelManager.Instance.CurrentLevel;
		}

        // The request reports MatchOutcome.Drop with the boolean argument true, where the win path
        // passes false. The success handler receives Drop, so no level-end popup is pushed.
        Singleton<LucyRequestDispatcher>.Instance.Call<CarnReportMatchResponse>(
            CarnageOnlineManager.Instance.Client.MatchesClient.ReportMatchOutcome(
                            CarnageOnlineManager.Instance.Client.AccountsClient.loginResponse.user.id,
                            updatedLevelProgress,
                            MatchOutcome.Drop,
                            0,
                            endOfMatchReport,
                            MatchEventRecorder.Instance.ItemTxParamInputByDefId,
                            GameModeManager.Instance.MatchMakingMeta,
                            true,
                            null)
                        .WithSuccessHandler(resp => {
                            HandleReportMatchOutcomeSuccess(resp, MatchOutcome.Drop);
            }),
            "lucyDiedInAFireMessage", "lucyDiedInAFireTitle", false);
    }


	public override void OnEnterGameScene()
	{		
		// Search is switched on for the length of a game scene and switched off again in
		// OnLeaveGameScene.
		SearchManager.Instance.Activate(true);
	}

	public override void OnLeaveGameScene ()
	{
		SearchManager.Instance.Activate(false);
        // reset the audio controller volume to fix bug where the game session controller
        // from the previous mission could cause some settings volume issues
        Audio.AudioManager.Instance.InstantiateAudioControllerPrefab("AudioController_FE", "Prefabs/");
        // The saved settings volume is reapplied on top of the new front-end audio controller. The
        // check lets scene exit still run when GameManager or its saved data is absent.
        if (GameManager.Exists && GameManager.Instance.SavedData != null)
        {
            GameManager.Instance.SavedData.settingsData.UpdateAudioControllerVolume();
        }
	}
	
	/// <summary>
	/// Finds the spawn node by the spawner tag, spawns the character definition named in the
	/// setting at that node's position and rotation, sets tag, allegiance and level, equips
	/// wargear, adds statuses, and fires the spawn event last.
	/// </summary>
	public override GameObject SpawnPlayer(PlayerSpawn playerSpawnData, GameModeManager.PlayerSetting setting)
	{
        // The spawn node is used without a null check, so the spawner tag must match a node in the
        // scene.
        SpawnNode sn = LevelManager.Instance.GetSceneSpawnNodeWithTag(playerSpawnData.spawner);
		Rules.Object charObject = Rules.RulesManager.Instance().GetByName<Rules.Object>(setting.m_characterName, true);

		GameObject playerObject = Utilities.WorldObjectHelpers.SpawnObject(null, playerSpawnData.player, charObject, sn.transform.position, sn.transform.rotation);

        ComponentAccessor ca = ComponentAccessor.GetAccessor(playerObject);
		// The GameObject tag is the allegiance enum's name, while combat data gets its numeric
		// value. Both come from the same field, so they stay in step.
		playerObject.tag = playerSpawnData.allegiance.ToString();
		ca.combatData.SetAllegiance((uint)playerSpawnData.allegiance);
        ca.combatData.LevelSet(setting.m_level);

        Loot charLoot = charObject.lootOnCreation;
        // Wargear from the setting is equipped only when the character definition has creation
        // loot; otherwise EquipWargear is skipped.
        if (charLoot != null)
            playerObject.GetComponent<WargearManager>().EquipWargear(setting.m_wargear);

        GameRulesHandle playerRules = playerObject.GetComponent<GameRulesHandle>();

        // Add player specific statuses
        foreach (Rules.Status s in playerSpawnData.statusList)
        {
            // Spawn-specific statuses are applied first, with the player as both source and
            // target.
            playerRules.RulesMixin.AddStatus(s, playerObject, playerObject, -1);
        }

		// Event triggers are optional, and the agent component is added only when a list is
		// present.
		if (playerSpawnData.eventTriggerList != null)
		{
            EventTriggerAgent eta = playerObject.AddComponent<EventTriggerAgent>();
            eta.SetEventTriggers(playerSpawnData.eventTriggerList);
		}

        //Add scene specific player statuses
        if (LevelManager.Instance.m_sceneDef != null)
        {
            // Scene-definition statuses follow the spawn-specific ones and use the same arguments.
            for (int i = 0, max = LevelManager.Instance.m_sceneDef.playerStatuses.Count; i < max; ++i)
            {
                Rules.Status s = LevelManager.Instance.m_sceneDef.playerStatuses[i];
                playerRules.RulesMixin.AddStatus(s, playerObject, playerObject, -1);
            }
        }

        // The spawn event fires after all statuses are in place, so rules reacting to it can see
        // them.
        if (LevelManager.Exists)
        {
            playerRules.RulesMixin.OnEvent("spawn", playerObject, playerObject, null);
        }

		return playerObject;
    }

    public override void SetupPlayer(PlayerSpawn spawnData, GameObject playerObject, int playerLevel)
    {
        ComponentAccessor ca = ComponentAccessor.GetAccessor(playerObject);
        
        // Handlers are added with += on every call, so calling SetupPlayer twice on one object
        // subscribes each handler twice.
        EntityController playerController = playerObject.GetComponent<EntityController>();
        playerController.OnLevelUp += this.entityEvent_OnPlayerLevelUp;
        playerController.OnExpEarned += this.entityEvent_OnPlayerExpEarned;
        playerController.OnDeath += this.entityEvent_OnPlayerDeath;
        playerController.OnChangeSceneNode += this.entityEvent_OnChangeSceneNode;

        //global state for all player character   
	    Rules.Status playerStartGameStatus = Rules.RulesManager.Instance().GetByName<Rules.Status>("playerStartGameStatus", true);
        Rules.RulesManager.GetRulesMixin(playerObject).AddStatus(playerStartGameStatus, playerObject, playerObject, -1);


        // When a player spawns, all necessary LevelManager and CombatData fields are ready. None are ready before this point.
        CombatData playerCombatData = ca.combatData;
        // Experience stored on the online client overrides combat data only when it is positive;
        // zero keeps the spawned character's value. entityEvent_OnPlayerExpEarned keeps this
        // stored value current.
        float previouslygainedExp = CarnageOnlineManager.Instance.Client.ActiveCharacterExp;
        if (previouslygainedExp > 0)
            playerCombatData.m_exp = previouslygainedExp;

        EnableAllPossibleLockedUI();

        // Game-mode status is applied last, after level, experience and the start status are set.
        playerCombatData.ApplyGameModeStatus();
	}

    /// <summary>
    /// Unlocks the melee, ranged and block panels by name, with small-screen variants for melee and
    /// ranged only.
    /// </summary>
    private void EnableAllPossibleLockedUI()
    {
        OnboardingManager.Instance.UnlockUI("melee panel master");
        OnboardingManager.Instance.UnlockUI("melee panel masterSmallScreen");
        OnboardingManager.Instance.UnlockUI("range panel master");
        OnboardingManager.Instance.UnlockUI("range panel masterSmallScreen");
        OnboardingManager.Instance.UnlockUI("block panel master");
    }

    public override void levelEvent_OnLevelStart ()
	{
	}

	/// <summary>
	/// Mirrors the main player's current level to the online client; the event data is not read.
	/// </summary>
	private void entityEvent_OnPlayerLevelUp(Hashtable data)
	{
		CombatData _combatData = LevelManager.Instance.MainPlayer.combatData;
        CarnageOnlineManager.Instance.Client.ActiveCharacterLevel = _combatData.m_level;
	}

	/// <summary>
	/// Copies the main player's experience to the online client so that SetupPlayer can restore it
	/// on the next spawn.
	/// </summary>
	private void entityEvent_OnPlayerExpEarned(Hashtable data)
	{
		float mainPlayerExp = LevelManager.Instance.MainPlayer.combatData.m_exp;
        CarnageOnlineManager.Instance.Client.ActiveCharacterExp = mainPlayerExp;
    }

    private void entityEvent_OnPlayerDeath(Hashtable data)
    {	
        // A PvP fight ends at the first death: the main player's loses it, the opponent's wins it,
        // and play stops while the results show (their continue releases the pause).
        if (GameModeManager.Instance.ContainGameModeTag("pvp"))
        {
            SceneController.Instance.PauseGame();
            // The "main" entry must hold a bool whenever data is present. Null data counts as the
            // opponent's death, which gives a Win.
            Singleton<PvPManager>.Instance.ReportMatch(data != null && (bool)data["main"] ? MatchOutcome.Lose : MatchOutcome.Win);
            return;
        }

		GameManager GameManagerInstance = GameManager.Instance;
		// The debug reload here does not return, so the death count and the popup still follow it.
		if (GameManagerInstance.Debug.debugLoopLevel)
		{
			GameManagerInstance.TransitionScene(GameManagerInstance.SessionData.currentSceneName, false);
		}

		// deathCount lives on levelResultsData, so that record must already exist in SessionData
		// when the player dies.
		GameManager.Instance.SessionData.levelResultsData.deathCount++;

        ScreenManager.Instance.PushScreen<YouAreDeadPopup>(null);
	}

	/// <summary>
	/// Checks the required session state, records the mission's node, and builds the results
	/// record. Under keepProgress it adds silver rewards, stars and the completed mission, then
	/// reports a Win with the updated level progress.
	/// </summary>
	private void CampaignLevelComplete(string missionName)
	{

        // A missing mission, mission-node map, main player or challenge aborts to the reset-app
        // screen. A missing current node is only logged, and the method carries on with node id 0.
        if (GameManager.Instance.SessionData.currentMission == null)
        {
            GARLETORDebug.LogError("LevelManagerCallbacks::CampaignLevelComplete - GameManager.Instance.SessionData.currentMission == null");
            GameLogicHelpers.LaunchResetAppScreen();
            return;
        }

        if (GameManager.Instance.SessionData.currentNode == null)
        {
            GARLETORDebug.LogError("LevelManagerCallbacks::CampaignLevelComplete - GameManager.Instance.SessionData.currentNode == null");
        }

        if (GameManager.Instance.SessionData.missionNodes == null)
        {
            GARLETORDebug.LogError("LevelManagerCallbacks::CampaignLevelComplete - GameManager.Instance.SessionData.missionNodes == null");
            GameLogicHelpers.LaunchResetAppScreen();
            return;
        }

        if (LevelManager.Instance.MainPlayer == null)
        {
            GARLETORDebug.LogError("LevelManagerCallbacks::CampaignLevelComplete - LevelManager.Instance.MainPlayer == null");
            GameLogicHelpers.LaunchResetAppScreen();
            return;
        }

        if (GameManager.Instance.SessionData.currentChallenge == null)
        {
            GARLETORDebug.LogError("LevelManagerCallbacks::CampaignLevelComplete - GameManager.Instance.SessionData.currentChallenge == null");
            GameLogicHelpers.LaunchResetAppScreen();
            return;
        }

        // An empty name falls back to the current mission's name, which is also the key into
        // missionNodes.
        if (string.IsNullOrEmpty(missionName)) {
            missionName = GameManager.Instance.SessionData.currentMission.name;
        }

		//save off to gamemanager
        int MissionNode = (GameManager.Instance.SessionData.currentNode != null) ? GameManager.Instance.SessionData.currentNode.id : 0;

        // The first completion under a name records its node, and later completions keep that
        // first node.
        if (GameManager.Instance.SessionData.missionNodes.ContainsKey(missionName) == false && GameManager.Instance.SessionData.currentNode != null)
		{
            GameManager.Instance.SessionData.missionNodes.Add(missionName, GameManager.Instance.SessionData.currentNode);
		}

        // Progress is looked up by node id, and a record is created when the character has none.
        // With no current node, the id is 0.
        var updatedLevelProgress = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.GetLevelProgressForID(MissionNode);

        if (updatedLevelProgress == null)
        {
            updatedLevelProgress = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.CreateLevelProgress(MissionNode);
        }
        
        var m_gameplaystattracker = LevelManager.Instance.MainPlayer.go.GetComponent<GameplayStatTracker>();
        var sessionData = GameManager.Instance.SessionData;
        SessionData.LevelResultsData LevelResultsData;
        // Both locals refer to one new record, which replaces the session's previous results.
        // levelTime is rounded to three decimals, so 12.34567 becomes 12.346.
        SessionData.LevelResultsData levelResultsData = LevelResultsData = new SessionData.LevelResultsData
        {
            killScore = (long)m_gameplaystattracker.KillScore,
            silverPickupScore = (long)m_gameplaystattracker.silverPickupScore,
            levelTime = (float)Math.Round((double)m_gameplaystattracker.GetTimeScore(), 3),
            levelKills = m_gameplaystattracker.LevelKills,
            m_meleeStats = new SessionData.LevelResultsData.StatTracker
            {
                killsByCreatureType = (m_gameplaystattracker.MeleeKillsByCreatureType),
                damageByCreatureType = (m_gameplaystattracker.MeleeDamageByCreatureType),
            },
            m_rangedStats = new SessionData.LevelResultsData.StatTracker
            {
                killsByCreatureType = (m_gameplaystattracker.RangedKillsByCreatureType),
                damageByCreatureType = (m_gameplaystattracker.RangedDamageByCreatureType),
            },
            levelDamageDone = m_gameplaystattracker.LevelDamageDone,
            levelDamageTaken = m_gameplaystattracker.LevelDamageTaken,
            levelDamageBlocked = m_gameplaystattracker.LevelDamageBlocked,
            levelMeleeDamage = m_gameplaystattracker.LevelMeleeDamage,
            levelRangeDamage = m_gameplaystattracker.LevelRangeDamage,
            missionLevel	= LevelManager.Instance.CurrentLevel,
            isLevelCompleted = true,
            hasLevelStarted = true
        };
        sessionData.levelResultsData = levelResultsData;

        var endOfMatchReport = MatchEventRecorder.Instance.GetEndOfMatchReport();
        Achievements.ProcessEndOfMatch(endOfMatchReport, GameManager.Instance.SessionData.currentNodeID, LevelManager.Instance.MainPlayer);

        // The score is kills plus silver pickups, clamped at zero: 100 plus -150 gives -50, which
        // becomes 0.
        levelResultsData.levelScore	= levelResultsData.killScore + levelResultsData.silverPickupScore;
		
		if (levelResultsData.levelScore < 0) 
			levelResultsData.levelScore = 0;

        if (GameModeManager.Instance.ContainGameModeTag("keepProgress"))
		{

            var player = LevelManager.Instance.MainPlayer;
			RulesMixin lootModifierRules = player.combatData.rulesMixin;
			// The loot-value modifier is a percentage, so 25 becomes 0.25, and a silver reward of
			// 100 then adds 125 to LevelGainedCurrency.
			float lootModifier = lootModifierRules.GetModifier(Rules.ModifierType.LootValuePercent) * 0.01f;

            // Difficulty stays 0 when there is no current node; otherwise the node supplies it for
            // the current challenge index.
            var nodeDifficulty = 0;
            if (GameManager.Instance.SessionData.currentNode != null)
            {
                nodeDifficulty = GameManager.Instance.SessionData.currentNode.GetMissionDifficultyLevel(0, GameManager.Instance.SessionData.currentChallengeIndex);
            }

            var levelRewards = GameManager.Instance.SessionData.currentChallenge
                .GenerateRewards(GameManager.Instance.SessionData.currentMission.id, nodeDifficulty, LevelManager.Instance.MainPlayer.go);

			for (int i = 0, n = levelRewards.Count; i < n; ++i)
			{
				Reward r = levelRewards[i];
				// Only silver rewards add to the currency gained here; other reward types are
				// generated but not summed.
				if (r.type == RewardType.SILVER)
				{
					float silverReward = r.CalculateValue();
					float totalSilverReward = silverReward + (silverReward * lootModifier);
					m_gameplaystattracker.LevelGainedCurrency += totalSilverReward;
				}
			}

            if (GameManager.Instance.SessionData.currentChallenge != null)
            {
                GameManager.Instance.SessionData.CompletedLevelStarsChanged = false;

                int oneStar = 0;
                int twoStar = 0;
                int threeStar = 0;

                if (GameManager.Instance.SessionData.currentChallenge != null) {
                    // Thresholds are percentages of the best possible score, stored as strings. A
                    // missing or unparsable threshold leaves 0, which any non-negative score
                    // meets.
                    int.TryParse(GameManager.Instance.SessionData.currentChallenge.data.Get("OneStarThreshold"), out oneStar);
                    int.TryParse(GameManager.Instance.SessionData.currentChallenge.data.Get("TwoStarThreshold"), out twoStar);
                    int.TryParse(GameManager.Instance.SessionData.currentChallenge.data.Get("ThreeStarThreshold"), out threeStar);

                    float best = GameManager.Instance.SessionData.BestPossibleMissionScore(null);
                    // Each threshold is scaled and rounded to a multiple of 5. With best 930 and
                    // 37 percent, 344.1 / 5 = 68.82 rounds to 69, which gives 345.
                    float oneStarPercent = oneStar * best * 0.01f;
                    oneStar = (int)(Mathf.Round(oneStarPercent / 5) * 5);
                    float twoStarPercent = twoStar * best * 0.01f;
                    twoStar = (int)(Mathf.Round(twoStarPercent / 5) * 5);
                    float threeStarPercent = threeStar * best  * 0.01f;
                    threeStar = (int)(Mathf.Round(threeStarPercent / 5) * 5);

                    int newStars = 0;
                    // The highest threshold met decides the stars, checked from three down; a
                    // score below all three gives 0.
                    if (levelResultsData.levelScore >= threeStar)
                    {
                        newStars = 3;
                    }
                    else if (levelResultsData.levelScore >= twoStar)
                    {
                        newStars = 2;
                    }
                    else if (levelResultsData.levelScore >= oneStar)
                    {
                        newStars = 1;
                    }

                    int levelStars = updatedLevelProgress.GetStarsForChallengeIndex(GameManager.Instance.SessionData.currentChallengeIndex);
                    // Stars only increase: an equal or lower result leaves the stored value, and
                    // CompletedLevelStarsChanged stays false. An improvement records the previous
                    // count in SessionData.
                    if (newStars > levelStars)
                    {	
                        GameManager.Instance.SessionData.CompletedLevelStarsChanged = true;
                        GameManager.Instance.SessionData.LastCompletedLevelPreviousStars = levelStars;
                        updatedLevelProgress.SetStarForIndex(GameManager.Instance.SessionData.currentChallengeIndex, newStars);
                    }
                }
            }

            updatedLevelProgress.AddCompletedMission(missionName);
            // When campaign data is dirty, its progress is copied as a string into the logged-in
            // user's meta under CampaignLevel.
            if (GameManager.Instance.SavedData.CampaignData.dirty)
            {
                GameAccountManager.Instance.AccountsClient.loginResponse.user.meta["CampaignLevel"] = GameManager.Instance.SavedData.CampaignData.myCampaignProgress.ToString();
            }

            // We fire this off only once and on campaign mode.
        	try
            {
        		// A failing analytics call is caught and logged, so it cannot stop the completion
        		// flow or the match report below.
        		CarnageLeanplum.LevelPlayed("Win", "UNKNOWN", (int)(m_gameplaystattracker.silverPickupScore + m_gameplaystattracker.KillScore), false);
            }
            catch (Exception e) {
				GARLETORDebug.LogError("LevelManagerCallbacks - Analytics Error in CampaignLevelComplete : " + e);
			}
		}
		else
		{
			// Outside keepProgress, the results are marked neither started nor completed, and no
			// stars, silver rewards or completed mission are recorded. The Win report is still
			// sent.
			levelResultsData.isLevelCompleted = false;
			levelResultsData.hasLevelStarted = false;

            if (GameManager.Instance.SessionData.currentChallenge != null)
            {
                GameManager.Instance.SessionData.CompletedLevelStarsChanged = false;
            }
		}
		
        // Currency is copied after the keepProgress block, so it includes the silver rewards added
        // there.
        levelResultsData.levelRewardCurrency     = m_gameplaystattracker.LevelGainedCurrency;
        levelResultsData.levelRewardCurrencyFromKills = m_gameplaystattracker.LevelGainedCurrencyFromKills;

        // Collectable states from the gameplay layer's scene node are copied into the level
        // progress before it is reported.
        if (LevelManager.Exists && LevelManager.Instance.m_currentSceneNode != null && LevelManager.Instance.m_currentSceneNode.ContainsKey(PrefabGroupLayer.GAMEPLAY))
        {
            CommonSceneNode sceneNode = LevelManager.Instance.m_currentSceneNode[PrefabGroupLayer.GAMEPLAY];
            foreach (KeyValuePair<string, bool> collectable in sceneNode.collectables)
            {
                updatedLevelProgress.SetCollectable(collectable.Key, collectable.Value);
            }
        }
        
        // Report MatchOutcome for the latest level played successfully
        Singleton<LucyRequestDispatcher>.Instance.Call<CarnReportMatchResponse>(
            CarnageOnlineManager.Instance.Client.MatchesClient.ReportMatchOutcome(
                            CarnageOnlineManager.Instance.Client.AccountsClient.loginResponse.user.id,
                            updatedLevelProgress,
                            MatchOutcome.Win,
                            levelResultsData.levelScore,
                            endOfMatchReport,
                            MatchEventRecorder.Instance.ItemTxParamInputByDefId,
                            GameModeManager.Instance.MatchMakingMeta,
                            false,
                            GameManager.Instance.SessionData.currentMission.name)
                        .WithSuccessHandler(resp => {
                            HandleReportMatchOutcomeSuccess(resp, MatchOutcome.Win);
            }),
            "lucyDiedInAFireMessage", "lucyDiedInAFireTitle", false);

        // Local user meta, which may just have received CampaignLevel, is updated right after the
        // report request is issued.
        CarnageOnlineManager.Instance.UpdateLocalUserMetaData();
	}

    /// <summary>
    /// Runs for both win and drop reports. Only a win pushes the level-end popup; rewards, the
    /// inventory's visible reward list, quest results and the onboarding level-complete event are
    /// handled for both.
    /// </summary>
    public void HandleReportMatchOutcomeSuccess(CarnReportMatchResponse resp, MatchOutcome outcome)
    {
        if (outcome == MatchOutcome.Win)
        {
            ScreenManager.Instance.PushScreen<LevelEndPopup>(null);
        }

        Singleton<GameManager>.Instance.UpdateClientRewards(resp.rewards, "Mission Complete");

        // Set visible rewards for inventory to display
        InventoryScreen.missionRewards = resp.rewards
            .Where(x => x.visibility > 0)
            .ToList();

        Singleton<QuestManager>.Instance.ProcessQuestUpdate(resp.questResults);

        OnboardingManager.Instance.RunLevelCompleteEvent();
    }

    public override void SetupCollectables()
    {
        // Requires m_currentSceneNode to be set whenever LevelManager exists. Only the gameplay
        // layer's node is told to set up collectables.
        if (LevelManager.Exists && LevelManager.Instance.m_currentSceneNode.ContainsKey(PrefabGroupLayer.GAMEPLAY))
        {
            CommonSceneNode sceneNode = LevelManager.Instance.m_currentSceneNode[PrefabGroupLayer.GAMEPLAY];
            sceneNode.ReadyToSetupCollectables();
        }
    }

    /// <summary>
    /// Caps the mission level at the average of the player's top wargear levels, counting as many
    /// items as the tuning data sets. Mission level 12 with average 9 gives 9; with average 15 it
    /// gives 12.
    /// </summary>
    private int GetRewardLevel()
    {
        int rewardLevel = (int)GameManager.Instance.SessionData.levelResultsData.missionLevel;

        int averageLevel = LevelManager.Instance.MainPlayer.go.GetComponent<WargearManager>().GetTopAverageLevel(GameTuningData.Get().wargearNumForAverageLevel);

        if (averageLevel < rewardLevel) rewardLevel = averageLevel;

        return rewardLevel;
    }
}
