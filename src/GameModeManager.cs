/*
 * Holds the selected game mode and starts a server match for it. A mode is chosen with
 * SetCurrentMode, or from a node's first mission with SetCurrentModeByNode, and choosing one drops
 * all registered extra-player settings. StartGameSession writes the target node, mission and
 * challenge into the GameManager's SessionData, fills the matchmaking metadata and asks the match
 * service to start a match. The reply goes to OnStartMatchCallSuccess, which either moves to the
 * mode's gameplay screen or passes the failure status to a static abort handler. When a level
 * spawns players, GetPlayerSetting builds the main player's setup from the inventory model and
 * returns registered setups for the other players.
 */
using TalviNia;
using GARLETOR;
using Rules;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using carnage.common.services.carnmatch;
using Audio;

public class GameModeManager : Singleton<GameModeManager>
{
	/// <summary>
	/// Setup used to spawn one player: character name, level, equipped wargear and the component
	/// types to add. m_components stays null when the constructor's last argument is omitted.
	/// </summary>
	public struct PlayerSetting
    {
        public string m_characterName;
        public int m_level;
		public List<WargearManager.WargearData> m_wargear;
		public List<Type> m_components;

        public PlayerSetting(string characterName, int level, List<WargearManager.WargearData> wargear, List<Type> components = null)
        {
            m_characterName = characterName;
            m_level = level;
			m_wargear = wargear;
			m_components = components;
        }
    }

    public delegate void StartMatchCheckFail(CarnMatchResponseStatus reason);
    /// <summary>
    /// Called by OnStartMatchCallSuccess when the server refuses a match. StartGameSession installs
    /// DefaultStartGameAbortCallback only while this is null, and it is set back to null after
    /// every reply, so each session starts with the default handler again.
    /// </summary>
    private static StartMatchCheckFail currentStartMatchHandler = null;    

	/// <summary>
	/// Sent as the metadata of the start-match request. StartGameSession clears it, then fills in
	/// the character name and, for fireteam modes, the fireteam id.
	/// </summary>
	private Dictionary<string, string> matchMakingMeta = new Dictionary<string, string>();

    /// <summary>
    /// Settings of non-main players, keyed by the spawn's player name and read by GetPlayerSetting.
    /// </summary>
    private Dictionary<string, PlayerSetting> playerSettingsByName = new Dictionary<string, PlayerSetting>();

    // Game mode
    public GameMode CurrentGameMode { get; private set; }
	/// <summary>
	/// Copied from the current mode in StartGameSession so that OnStartMatchCallSuccess can
	/// transition to it once the match is accepted.
	/// </summary>
	private string gameplayScreen;

	public Dictionary<string, string> MatchMakingMeta
	{
		get { return matchMakingMeta; }
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

    /// <summary>
    /// Returns false when no mode is selected, so callers need no null check.
    /// </summary>
    public bool ContainGameModeTag(string tag)
    {
        return CurrentGameMode != null ? CurrentGameMode.tags.Contains(tag) : false;
    }

    /// <summary>
    /// Because the settings are cleared here, RegisterAdditionalPlayer must be called after the
    /// mode is set, or the registrations are lost.
    /// </summary>
    public void SetCurrentMode(GameMode mode)
    {
        CurrentGameMode = mode;

        playerSettingsByName.Clear();
    } // SetCurrentMode()

    /// <summary>
    /// Checks the game modes of the node's first mission in order, using the inventory player as
    /// both subject and target, and selects the first one whose conditions pass. If none pass, it
    /// logs an error and sets the mode to null, which makes StartGameSession refuse to start.
    /// </summary>
    public void SetCurrentModeByNode(Node node)
    {
        GameObject player = GameManager.Instance.SessionData.InventoryPlayerObject.go;

        foreach (GameMode gameMode in node.missionList[0].gameModeList)
        {
            if (gameMode.conditions.Evaluate("GameModeManager", player, player))
            {
                SetCurrentMode(gameMode);
                return;
            } // if
        } // foreach

        GARLETORDebug.LogError("None of the game mode passed the evaluation");
        SetCurrentMode(null);
    } // SetCurrentModeByNode()

    /// <summary>
    /// Dictionary.Add throws if this name is already registered for the current mode.
    /// </summary>
    public void RegisterAdditionalPlayer(string name, PlayerSetting setting)
    {
        playerSettingsByName.Add(name, setting);
    } // RegisterAdditionalPlayer()    

    /// <summary>
    /// Fireteam modes take the active character's level and add an offset. The offset comes from
    /// sampling the tuning graph at how hard content of that level is for the player, truncated
    /// toward zero. For level 10 and a graph value of -12.4 the offset is -12, giving -2, which is
    /// raised to the floor of 1. Other modes read the level from the current node for the session's
    /// challenge index.
    /// </summary>
    public int GetMissionLevel()
    {
        if (ContainGameModeTag("fireteam"))
        {
            Graph graph = GameTuningData.Get().fireteamData.difficultyGraph;
            int idealLevel = CarnageOnlineManager.Instance.Client.ActiveCharacterLevel;
            float playerContentDifficulty = Singleton<GameManager>.Instance.SessionData.GetPercentDifficultyToContent(idealLevel);

            int missionLevel = (int)graph.Evaluate(playerContentDifficulty) + idealLevel;

            return Math.Max(missionLevel, 1);
        } // if
        else
        {
            return Singleton<GameManager>.Instance.SessionData.currentNode.GetMissionDifficultyLevel(0, Singleton<GameManager>.Instance.SessionData.currentChallengeIndex);
        } // else
    } // GetMissionLevel()

    public void EndGameSession()
    {
    }

    public void StartGameSession(Node targetNode = null)
	{
        // Without a mode there is no match type or gameplay screen to use, so nothing is reset or
        // sent.
        if (CurrentGameMode == null)
        {
            GARLETORDebug.LogError("Game Mode Not Selected!!");
            return;
        } // if

        // Pending actions, previous level results and old metadata are cleared before the new
        // match is set up.
        GameLogicFunctions.ClearActionOnHold();
		Singleton<GameManager>.Instance.SessionData.levelResultsData.Clear();
		this.matchMakingMeta.Clear();
		Singleton<Audio.AudioManager>.Instance.StopMusicPlaylist();
        
        if(currentStartMatchHandler == null)
        {
            currentStartMatchHandler = DefaultStartGameAbortCallback;
        } // if 
                
        // With a target node, the session is pointed at the node's first mission and at the
        // challenge picked by the session's current challenge index. That challenge's gameplay is
        // then generated for the inventory player. Without a target node, the session's current
        // node from earlier setup is reused.
        if (targetNode != null)
        {            
            Mission mission = targetNode.missionList[0];
            string selectedMissionSceneName = mission.content;

            Singleton<GameManager>.Instance.SessionData.currentNode = targetNode;
            Singleton<GameManager>.Instance.SessionData.sceneDefinitionName = selectedMissionSceneName;
            Singleton<GameManager>.Instance.SessionData.currentMission = mission;
            Singleton<GameManager>.Instance.SessionData.currentChallenge = mission.challengeList[Singleton<GameManager>.Instance.SessionData.currentChallengeIndex];

            Singleton<GameManager>.Instance.SessionData.currentChallengeGameplay = Singleton<GameManager>.Instance.SessionData.currentChallenge.GenerateGameplay(Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go);
        } // if
        else
        {
            targetNode = Singleton<GameManager>.Instance.SessionData.currentNode;
        } // else

        string mapName = Utilities.LevelHelper.GetMapNameFromNodeDefinition(targetNode);
        string characterName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;       
        // A value of -1 in the mode means the challenge index is taken from the session instead.
        int challengeIndex = CurrentGameMode.challengeIndex;
		Singleton<GameManager>.Instance.SessionData.characterLevelPreMission = CarnageOnlineManager.Instance.Client.ActiveCharacterLevel;
		gameplayScreen = CurrentGameMode.gameplayScreen;

		if (challengeIndex == -1)
		{
			challengeIndex = Singleton<GameManager>.Instance.SessionData.currentChallengeIndex;
		}

        // For a fireteam with an active mission, the mission's gameplay replaces the one generated
        // above, and the mission's id is sent with the request.
        if (ContainGameModeTag("fireteam") && FireteamManager.Instance.CurrentMission != null)
        {
            //refresh the challenge
            Singleton<GameManager>.Instance.SessionData.currentChallengeGameplay = FireteamManager.Instance.CurrentMission.GetGameModes();
            matchMakingMeta[MatchMetaKeys.FireteamId] = FireteamManager.Instance.CurrentMission.fireteamId.ToString();
        } // if

        matchMakingMeta["characterName"] = characterName;

        // OnStartMatchCallSuccess checks the response status itself, so a reply that reaches it
        // can still be a refusal.
        LucyRequestDispatcher.Instance.Call<CarnStartMatchResponse>(
            CarnageOnlineManager.Instance.Client.MatchesClient.StartMatch(
                targetNode.id,
                mapName,
                CurrentGameMode.matchType,
                challengeIndex,
                MatchMakingMeta).
                WithSuccessHandler((CarnStartMatchResponse resp) => 
                {
                    OnStartMatchCallSuccess(resp);
                })
            , "FailedToStartMatch_ServerDeadOrError", "lucyDiedInAFireTitle", false);

		// Missing localised texts are passed to the loading screen as empty ids.
		string loc_hint = string.Empty;
		if (targetNode.locDescription != null) {
			loc_hint = targetNode.locDescription.id;
		}
		string loc_name = string.Empty;
		if (targetNode.locName != null) {
			loc_name = targetNode.locName.id;
		}

		// The star thresholds must hold at least three entries, one for each star shown on the
		// loading screen.
		int[] scoreStars = Utilities.LevelHelper.ComputeStarThresholdsForCurrentMission(Singleton<GameManager>.Instance.SessionData.currentChallengeIndex);
		int bestscore = 0;
		Dictionary<string, string> results = new Dictionary<string, string> {
			{ "NewImageName", targetNode.availableTexture },
			{ "ChallengeName", Singleton<GameManager>.Instance.SessionData.currentChallenge.locName.id },
			{ "ChallengeId", Singleton<GameManager>.Instance.SessionData.currentChallengeIndex.ToString() },
			{ "LocNameId", loc_name },
			{ "LocHintId", loc_hint },
			{ "BestScore", bestscore.ToString()},
			{ "Star1Score", scoreStars[0].ToString()},
			{ "Star2Score", scoreStars[1].ToString()},
			{ "Star3Score", scoreStars[2].ToString()}
		};
		TransitionScreen.SetLoadingScreenDetails(results);
	}
    /// <summary>
    /// Only a Success status moves on: a blocker popup is pushed, the loading screen is requested
    /// for the transition, and the scene switches to the screen saved by StartGameSession. Any
    /// other status goes to the abort handler. The handler is cleared in both cases.
    /// </summary>
    private void OnStartMatchCallSuccess(CarnStartMatchResponse resp)
    {
        if (resp.status == CarnMatchResponseStatus.Success)
        {
            ScreenManager.Instance.PushScreen("MapBlockerPopup");
			GameManager.Instance.TransitionWipe.GetComponent<TransitionMonitor>().shouldShowLoadingScreen = true;
			Singleton<GameManager>.Instance.TransitionScene(this.gameplayScreen, false);
        } // if
        else
        {
            currentStartMatchHandler(resp.status);
        } // else

        currentStartMatchHandler = null;
    } // OnStartMatchCallSuccess()    

    /// <summary>
    /// The localisation id is built from the status name; for example, StaminaFailure gives
    /// StartMissionFailed_StaminaFailure. A stamina failure opens the stamina purchase popup with
    /// that id. Every other status shows an error dialog whose only button closes it.
    /// </summary>
    private void DefaultStartGameAbortCallback(CarnMatchResponseStatus reason)
    {
        string failReasonLocId = "StartMissionFailed_" + reason.ToString();
        if(reason == CarnMatchResponseStatus.StaminaFailure)
        {
            PurchaseStaminaPopup.CurrentLevelFailReason = failReasonLocId;
            ScreenManager.Instance.PushScreen<PurchaseStaminaPopup>();
        } // if
        else
        {            
            UIDialogScreen dialog = ScreenManager.Instance.PushScreen<UIDialogScreen>();
            dialog.Setup(TalviNia.LocManager.Instance.GetLocString("error_id"), TalviNia.LocManager.Instance.GetLocString(failReasonLocId), new UIDialogScreen.ButtonParams[] {
                            new UIDialogScreen.ButtonParams(TalviNia.LocManager.Instance.GetLocString("ok_id"), Color.white, ()=>
                            {
                                ScreenManager.Instance.PopScreen<UIDialogScreen>();
                            })});
        } // else
    } // DefaultStartGameAbortCallback()

    /// <summary>
    /// The main player gets the inventory model's equipped wargear, the active character's level,
    /// and an input handler on top of the stat tracker; the inventory model is deactivated first.
    /// Other players get the setting registered under the spawn's player name. An unregistered
    /// player is logged and falls through to the active character's name with level 0, no wargear
    /// and only the stat tracker.
    /// </summary>
    public PlayerSetting GetPlayerSetting(PlayerSpawn playerSpawn, bool isMainPlayer)
    {        
        int level = 0;
        List<WargearManager.WargearData> wargearDataList = new List<WargearManager.WargearData>();
		List<Type> componentList = new List<Type>();
		componentList.Add(typeof(GameplayStatTracker));

        if (isMainPlayer)
        {
            GameObject inventoryPlayer = GameManager.Instance.SessionData.InventoryPlayerObject.go;
            inventoryPlayer.SetActive(false);
            WargearManager inventoryPlayerWargearManager = inventoryPlayer.GetComponent<WargearManager>();
            List<WargearInstance> currentWargear = inventoryPlayerWargearManager.EquipmentModule.equipmentList;

            foreach (WargearInstance localWargear in currentWargear)
            {
                wargearDataList.Add(new WargearManager.WargearData(localWargear.desc.name, localWargear.level, localWargear.maxLevel, localWargear.augments));
            } // foreach

            level = CarnageOnlineManager.Instance.Client.ActiveCharacterLevel;
			componentList.Add(typeof(GameplayInputHandler));
        } // if
        else
        {
            if (playerSettingsByName.ContainsKey(playerSpawn.player))
            {
                return playerSettingsByName[playerSpawn.player];
            }
            else
            {
                GARLETORDebug.LogError("GameMode - " + CurrentGameMode.name + " needs to register player - " + playerSpawn.player);
            } // else
        } // else        

		return new PlayerSetting(CarnageOnlineManager.Instance.Client.ActiveCharacterName, level, wargearDataList, componentList);
    } // GetPlayerSetting()
} // GameModeManager
