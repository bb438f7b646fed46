/*
 * Runs the campaign hub screen. Awake indexes mission names to campaign nodes, initializes the
 * campaign manager and sends an enter-screen request; the success handler applies star rewards.
 * Start wires up the map, HUD, avatars, event-bus listeners and the inventory player model. The
 * screen switches between HUD focus and map focus through SetCampaignComponentFocusAnimated, which
 * plays a set of tweeners forward with their original curves or in reverse with flipped copies
 * cached in Awake. SetupNodeVisually sorts a node into a NodeState and collects freshly unlocked
 * nodes into newNodes; LateUpdate and OnReturn then either animate those unlocks in a coroutine or
 * apply them at once. A floor change is a chain of a fade to black, a floor swap that waits for
 * node registration, a fade back, and the rebinding of the map dragger in SwapFloorsCompleted.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rules;
using TalviNia;
using TalviNia.Store;
using Random = UnityEngine.Random;
using carnage.common.services.players;
using online.common.services;
using online.common.services.accounts;
using common.x;

//This class takes care of everything related to the hub (campaign)
public class CampaignScreenContext :
    UIScreen,
    TransitionListener
{
	/// <summary>
	/// Names the two input modes of the screen. m_campaignComponentFocus starts as HUD in Awake,
	/// and only SetCampaignComponentFocusAnimated assigns it afterwards.
	/// </summary>
	public enum CampaignComponentFocus
	{
        CampaignFocusOnHUD,
        CampaignFocusOnMap
	}

    /// <summary>
    /// The click, back-button, pinch and OnReturn handlers read this to decide whether a focus
    /// switch applies.
    /// </summary>
    CampaignComponentFocus m_campaignComponentFocus;

    [SerializeField]
    UITweener[] m_mapFocusEffectTweeners;

    /// <summary>
    /// Maps each tweener to a pair of curves. First is its original curve, used for forward play.
    /// Second is that curve passed through the horizontal and vertical flip helpers over the
    /// tweener's duration, used for reverse play. It is filled once in Awake. The focus switch
    /// iterates only these keys, so a tweener added to the array after Awake never animates.
    /// </summary>
    Dictionary<UITweener, Pair<AnimationCurve, AnimationCurve>> m_mapFocusEffectTweenCurves = new Dictionary<UITweener, Pair<AnimationCurve, AnimationCurve>>();

    string campaignName = string.Empty;
    public string CampaignName { get { return campaignName; } }
    /// <summary>
    /// SelectMission replaces this and CloseMissionDetailsPanel sets it to null, so the property
    /// can return null once the details popup has closed.
    /// </summary>
    CampaignManager.MissionDesc currentSelectedMission = new CampaignManager.MissionDesc();
    public CampaignManager.MissionDesc CurrentSelectedMission { get { return currentSelectedMission; } }

    public EndNodeForSubway[] SubwayEndNodes = new EndNodeForSubway[0];
    public Color RestXPColour = Color.cyan;

    /// <summary>
    /// Serializable so that the inspector can fill the array of line-name and end-object pairs.
    /// </summary>
    [System.Serializable]
    public class EndNodeForSubway
    {
        public string SubwayLine;
        public GameObject EndNode;
    }

    /// <summary>
    /// Found in Start with GetComponentInChildren. It is shown above the focused node in map focus
    /// and is moved during unlock animations and floor switches.
    /// </summary>
    MapMarkerContent m_mapMarker;

    /// <summary>
    /// Num comes after the three medals, so its integer value (3) equals their count.
    /// </summary>
    public enum MedalMissions
    {
        Bronze,
        Silver,
        Gold,
        Num
    };

    [SerializeField]
    UILabel m_currentMapNameLabel;

    [SerializeField]
    GameObject m_crossHair;

    /// <summary>
    /// Shown only when the player is not logged in; SetupPlayerOnlineUserData then places it at the
    /// avatar position for the saved campaign progress.
    /// </summary>
    public GameObject skier;
    public Transform startPointer;
    public GameObject crossHairParent;

    public UILabel newChallengeLabel;
    public GameObject challengeCounter;

    // player and friends data
    public UIPanel m_avatarPanel;
    public GameObject m_avatarClusterPrefab;

    private GameManager gameManager;
    public ModuleContext m_achievementsButton;
    public UIButton companyButton;
    protected RulesHandle m_rulesHandle;

    public UILabel levelLabel;
    public UILabel expLabel;
    public UISprite expBarFill;
    public UISprite PlayerRestedXPSprite;

    public TweenAlpha enterMapComponent;
    /// <summary>
    /// Set in LateUpdate on the first pass after returning from a game. OnReturn consumes it when
    /// the inventory screen closes and picks one of three unlock paths.
    /// </summary>
    bool animationFlow = false;
    public GameObject loginPanel;
    public UILabel loginInputLabel;
    /// <summary>
    /// The session's player object. Start creates it through SessionData.Initialize when it is
    /// missing, then places it at m_playerModelPosition.
    /// </summary>
    private ComponentAccessor m_InventoryPlayer = null;
    public GameObject m_playerModelPosition;
    public Camera m_playerPortraitCamera;
    public GameObject m_characterPortrait;


    /// <summary>
    /// Full-screen sprite whose colour tween to black and back frames a floor switch. Its
    /// BoxCollider is enabled for the length of the fade.
    /// </summary>
    public UISprite m_MapTransitionSprite;
    /// <summary>
    /// Target floor stored by SwitchToMap and reset to empty once that floor is shown. An empty
    /// value means no named switch is pending.
    /// </summary>
    public string m_NewFloorName = "";
    public GameObject DebugOptionsButton;

    /// <summary>
    /// Gates the one-time node pass in LateUpdate. Floor switches and CheckFOrNodeRegistration set
    /// it back to false so the pass runs again for the new floor.
    /// </summary>
    private bool m_nodesAnimationRan = false;

    /// <summary>
    /// LateUpdate counts this many frames with the screen on top before it acts. With a value of 5,
    /// the counter climbs from 0 to 5 and the pass runs on the sixth such frame. Floor switches
    /// reset the counter to 0.
    /// </summary>
    private const int m_framesToSkipBeforeNodesAnimation = 5;
    private int m_framesSkippedBeforeNodesAnimation;

    public UILabel ZoneName;
    public UIDragObject m_mapDragger;

    public GameObject SwapCharacterButton;

    /// <summary>
    /// SetupNodeVisually stores these as an int in node.state, so the declaration order fixes the
    /// stored numbers (HIDDEN is 0, FINISHED_EVERYTHINGFOUND is 5).
    /// </summary>
    public enum NodeState
    {
        HIDDEN,
        LOCKED,
        UNLOCKED,
        UNLOCKED_NEW,
        FINISHED,
        FINISHED_EVERYTHINGFOUND
    }

    public GameObject gameDataLoadingBar;
    public InvitationsTicker m_InvitationsTicker;
    public UIPanel m_HUDPanel;
    public CampaignMapGamepadScroller m_CampaignMapScroller;
    public PinchToZoomCapture m_pinchToZoomCapture;
    public StarRewards m_StarRewards;
    public GameObject MapBlocker;

    /// <summary>
    /// Registration with the transition manager comes first, so it still happens when the
    /// campaign-name check below returns early.
    /// </summary>
    void Awake()
    {
        Singleton<TransitionManager>.Instance.Register(this);

        m_campaignComponentFocus = CampaignComponentFocus.CampaignFocusOnHUD;

        gameManager = Singleton<GameManager>.Instance;
        campaignName = gameManager.SessionData.selectedCampaign;

        // With no campaign selected, Awake stops here. The campaign manager, the online request,
        // the tween-curve cache and the pinch handlers are then all left unset.
        if(string.IsNullOrEmpty(campaignName))
        {
            GARLETORDebug.LogError("CampaignName is null so there is no campaign to load");
            return;
        }

        // A fresh progress object is handed to CampaignManager.Initialize; nothing here fills it.
        var progress = new CampaignManager.CampaignProgress();

        Campaign campaign = RulesManager.Instance().GetByName<Campaign>(campaignName);

        gameManager.SessionData.currentCampaign = campaign;

        // The index from mission name to node is built only when the first node's first mission is
        // absent. The whole list is added in one pass, so that one name marks the campaign as
        // already indexed. An empty nodeList or an empty first missionList makes this indexing
        // throw.
        if(!gameManager.SessionData.missionNodes.ContainsKey(campaign.nodeList[0].missionList[0].name))
        {
            foreach (var node in campaign.nodeList)
            {
                foreach (var mission in node.missionList)
                {
                    if (!string.IsNullOrEmpty(mission.name))
                    {
                        // Missions with empty names are skipped. When a name appears under several
                        // nodes, the first node in list order keeps it.
                        if (!gameManager.SessionData.missionNodes.ContainsKey(mission.name))
                        {
                            gameManager.SessionData.missionNodes.Add(mission.name, node);
                        }
                    }
                }
            }
        }

        // The manager singleton is created before Initialize. Initialize needs the player's
        // GameObject, so SessionData.Initialize runs first whenever the player object is still
        // null.
        Singleton<CampaignManager>.Create();
        if (Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject == null)
        {
            Singleton<GameManager>.Instance.SessionData.Initialize();
        }
        Singleton<CampaignManager>.Instance.Initialize(this, campaignName, progress, Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go);

        // A MissionDetailsPopup still on top of the screen stack is popped so the hub opens
        // without it.
        if(ScreenManager.Instance.GetTopScreen() is MissionDetailsPopup)
        {
            GARLETORDebug.LogError("BREAKPOINT ME - figure out how this is happening/why this Pop is being called");
            ScreenManager.Instance.PopScreen<MissionDetailsPopup>();
        }

        if(companyButton != null)
        {
            companyButton.isEnabled = false;
        }

        // The request carries pending updates. If the user is flagged dirty it gets the account
        // metadata, and the flag is cleared at once. If the codex key is present it gets the
        // comma-separated entries, and the key is deleted. For example "a,b" becomes the two
        // entries "a" and "b". Both are cleared as soon as they are copied, before any response
        // arrives.
        var request = new EnterCampaignScreenRequest();
        if (CarnageOnlineManager.Instance.UserIsDirty)
        {
            request.updateMe = new UpdateMeRequest{ meta = GameAccountManager.Instance.AccountsClient.loginResponse.user.meta };
            CarnageOnlineManager.Instance.UserIsDirty = false;
        }
        if (PlayerPrefs.HasKey("Carnage_Codex"))
        {
            request.unlockCodex = new UnlockCodexEntryRequest { entries = PlayerPrefs.GetString("Carnage_Codex").Split(','), };
            PlayerPrefs.DeleteKey("Carnage_Codex");
        }

        // OnEnterCampaignScreenSuccess is attached as the success handler. The two string
        // arguments and the false flag go to the dispatcher unchanged.
        Singleton<LucyRequestDispatcher>.Instance.Call<EnterCampaignScreenResponse> (
            CarnageOnlineManager.Instance.Client.PlayerClient.EnterCampaignScreen(request).WithSuccessHandler(OnEnterCampaignScreenSuccess),
            "lucyDiedInAFireMessage",
            "lucyDiedInAFireTitle", false);

        if (DebugOptionsButton != null)
        {
            DebugOptionsButton.SetActive(false);
        }

        // Caches the curve pair for each tweener in the array; ContainsKey skips a tweener listed
        // twice. Forward play later reassigns First and reverse play assigns Second, so the
        // original curve has to be captured here before either one overwrites animationCurve.
        foreach (UITweener tweener in m_mapFocusEffectTweeners)
        {
            if (m_mapFocusEffectTweenCurves.ContainsKey(tweener) == false)
            {
                m_mapFocusEffectTweenCurves.Add(tweener, new Pair<AnimationCurve, AnimationCurve>()
                    {
                        First   = tweener.animationCurve,
                        Second  = tweener.animationCurve.GetHorizontallyFlippedCurve(tweener.duration).GetVerticallyFlippedCurve(tweener.duration)
                    });
            }
        }

        // Pinching in and out switches focus; the handlers check the current focus first.
        m_pinchToZoomCapture.OnPinchIn = HandlePinchZoomIn;
        m_pinchToZoomCapture.OnPinchOut = HandlePinchZoomOut;
        // Set true only by the OnCampaignMapHUDFocus listener and read by OnReturn.
        HUDNeedsUpdate = false;
    }

    /// <summary>
    /// Does nothing when the response has no starRewards, and that includes skipping the codex
    /// initialization at the end. The rewards are written to the static StarRewards.rewardResults
    /// before StarRewardsReceived is sent, so listeners can already read them. An active quest is
    /// forwarded to the quest manager before the button states are recomputed.
    /// </summary>
    public void OnEnterCampaignScreenSuccess(carnage.common.services.players.EnterCampaignScreenResponse resp)
    {
        if (resp.starRewards == null)
        {
            return;
        }

        if(resp.starRewards.rewards != null){
            StarRewards.rewardResults = resp.starRewards.rewards;
            Singleton<EventBus>.Instance.Send(new StarRewardsReceived());
        }

        if (resp.starRewards.activeQuest != null)
        {
            Singleton<QuestManager>.Instance.ProcessQuestUpdate(resp.starRewards.activeQuest);
        }
        StartRewardsUpdate();

        if (CodexManager.Instance != null)
        {
            CodexManager.Instance.InitCodex();
        }
    }

    /// <summary>
    /// Clears the fireteam slot star requirements and then rebuilds them from the tuning reward
    /// list, so each run starts from an empty set rather than adding to the last one. Each reward
    /// is dispatched on its loot string; loot values outside the four cases are ignored.
    /// </summary>
    public void StartRewardsUpdate()
    {
        Singleton<FireteamManager>.Instance.ClearStarRequirementForSlots();

        List<Rules.StarRewards.StarReward> rewards = GameTuningData.Get().starRewards.rewardList;
        int count = rewards.Count;
        for (int i = 0; i < count; i++)
        {
            Rules.StarRewards.StarReward reward = rewards[i];
            switch (reward.loot)
            {
                // Sends a lock-state change for the feature button. The condition is whether this
                // reward id has been received, and the reward's star count is sent with it. The
                // daily-quests case below does the same for TimedQuest.
                case "fireteamUnlocked":
                    Singleton<EventBus>.Instance.Send(new OnButtonStateChange
                    {
                        featureType = FeatureButton.FeatureType.Fireteam,
                        eventType = FeatureButton.ButtonEventType.LockState,
                        condition = RulesSystemCallbacks.HasReceivedStarReward(reward.id),
                        stars = reward.stars
                    });
                    break;
                case "dailyQuestsUnlocked":
                    Singleton<EventBus>.Instance.Send(new OnButtonStateChange
                    {
                        featureType = FeatureButton.FeatureType.TimedQuest,
                        eventType = FeatureButton.ButtonEventType.LockState,
                        condition = RulesSystemCallbacks.HasReceivedStarReward(reward.id),
                        stars = reward.stars
                    });
                    break;
                case "fireteamSlot":
                    Singleton<FireteamManager>.Instance.GenerateStarRequirementForSlots(reward);
                    break;
                // Acts only once the reward is received. On the first run for the active
                // character, the per-character PlayerPrefs marker (character name plus
                // "_dailyRewardUnlocked") is written and saved, and no popup is shown. On later
                // runs the popup is pushed when the claim interval has passed.
                case "dailyRewardUnlocked":
                    if (RulesSystemCallbacks.HasReceivedStarReward("dailyRewardUnlocked"))
                    {

                        var charName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
                        if (!PlayerPrefs.HasKey(charName + "_dailyRewardUnlocked"))
                        {
                            PlayerPrefs.SetInt(charName + "_dailyRewardUnlocked", 1);
                            PlayerPrefs.Save();
                        }
                        else
                        {

                            var gt = GameTuningData.Get();
                            // Server now is local UTC shifted by the negated serverTimeDiff; with
                            // a serverTimeDiff of 30, it is 30 seconds earlier than local UTC.
                            // Both times are turned into seconds since DateTime's zero through
                            // their Ticks, so the two values compare directly.
                            double secondsBetweenClaims = gt.dailyRewardSecondsBetweenClaims;
                            //get GetServerDateTime
                            DateTime CheckUtcNowDateTime = DateTime.UtcNow.AddSeconds(CarnageOnlineManager.Instance.Client.ItemTxClient.serverTimeDiff * -1);
                            double utcSeconds = new TimeSpan(CheckUtcNowDateTime.Ticks).TotalSeconds;
                            double lastSeconds = 0;

                            if (CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardLastClaimed.HasValue)//null will evaluate to 0
                            {
                                lastSeconds = new TimeSpan(CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.dailyRewardLastClaimed.Value.Ticks).TotalSeconds;
                            }
                            // For example, with a last claim at L seconds and an interval of
                            // 86400, the popup appears once server now reaches L + 86400. With no
                            // claim recorded, lastSeconds stays 0 and the popup appears on the
                            // first check. Every call of StartRewardsUpdate runs this check again.
                            double nextClaimSeconds = lastSeconds + secondsBetweenClaims;

                            if (nextClaimSeconds <= utcSeconds)
                            {
                                ScreenManager.Instance.PushScreen<DailyRewards_DaysPopup>();
                            }
                        }
                    }
                    break;
            }

        }
    }

	/// <summary>
	/// Sets up the hub once its objects exist. Labels and ambiance follow the floor that
	/// CampaignFloorManager currently shows. The focus mode depends on whether the player has just
	/// come back from a game session.
	/// </summary>
	public void Start()
	{
        // Reuses a RulesHandle already on the object or adds one. PlayFloorAmbiance and the
        // FireEvent calls below depend on m_rulesHandle being set here.
        m_rulesHandle = this.gameObject.GetComponent<RulesHandle>();
        if (m_rulesHandle == null)
        {
            m_rulesHandle = this.gameObject.AddComponent<RulesHandle>();
        }

        m_currentMapNameLabel.text = TalviNia.LocManager.Instance.GetLocString(CampaignFloorManager.Instance.CurrentMap.m_mapNameLocId).ToUpper();
        ZoneName.text = TalviNia.LocManager.Instance.GetLocString(CampaignFloorManager.Instance.GetCurrentFloorName());
        PlayFloorAmbiance(CampaignFloorManager.Instance.GetCurrentFloor());
        // Player metadata and friends' campaign levels are stored before the avatars are built.
        // The avatar list holds every friend plus the local user, who is added last, and is laid
        // out from the start pointer.
        SetupPlayerOnlineUserData();
        SetupFriendOnlineUserData();

        // setup the avatars
        List<UserInfo> users = new List<UserInfo>();
        if ((Singleton<FriendsList>.Instance.Friends != null) && (Singleton<FriendsList>.Instance.Friends.Count > 0))
        {
            users.AddRange(Singleton<FriendsList>.Instance.Friends.Values);
        }
        users.Add(CarnageOnlineManager.Instance.Client.GetUserInfo());
        Singleton<CampaignManager>.Instance.SetupCampaignAvatarData(users, m_avatarPanel, m_avatarClusterPrefab, startPointer.position);

        CarnageOnlineManager.Instance.OnUserDataUpdated += RefreshCompaignScreen;

        var mapLevelName = Application.loadedLevelName;

        // Looks for a Status rule named after the loaded scene, passing false as the second
        // argument. The status is applied to this object only when one is returned.
        var campaignLevelStatus = RulesManager.Instance().GetByName<Status>(mapLevelName, false);
        if (campaignLevelStatus != null)
        {
            m_rulesHandle.RulesMixin.AddStatus(campaignLevelStatus, this.gameObject, this.gameObject);
        }

        if (SingletonMonoBehaviour<AudioController>.Instance != null)
        {
            m_rulesHandle.FireEvent("play_screen_music", SingletonMonoBehaviour<AudioController>.Instance.gameObject);
        }

        // Gets the player object and creates it if missing, then places it at the model anchor and
        // forces the LandingPage animation input on.
        this.m_InventoryPlayer = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject;
        if (m_InventoryPlayer == null)
        {
            Singleton<GameManager>.Instance.SessionData.Initialize();
            m_InventoryPlayer = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject;
        }
        PositionInventoryPlayer();
        m_InventoryPlayer.go.GetComponent<AnimationController>().ForceInput<bool>("LandingPage", true);

        // The camera is turned off while its target changes and back on afterwards. The new
        // RenderTexture takes the UITexture's width and height and a depth argument of 1, and
        // OnDestroy destroys it.
        if(m_characterPortrait != null)
        {
            m_playerPortraitCamera.enabled = false;
            UITexture portraitTexture = m_characterPortrait.GetComponent<UITexture>();
            if(portraitTexture != null)
            {
                RenderTexture tempRenderTex = new RenderTexture(portraitTexture.width, portraitTexture.height, 1);
                portraitTexture.mainTexture = tempRenderTex;
                m_playerPortraitCamera.targetTexture = tempRenderTex;
                CharacterManager.GetOrCreateWargearLightingRig();
            }
            m_playerPortraitCamera.enabled = true;
        }

        // Marks that no level is running while the hub is shown.
        gameManager.SessionData.levelResultsData.hasLevelStarted = false;

        m_mapMarker = GetComponentInChildren<MapMarkerContent>();

        // The account prompt appears at most once. It needs the tuning switch on and no linked
        // account, and the prompted flag is set and saved right after the push.
        if (Rules.GameTuningData.Get().showCampaignScreenGARLETORLogin && 
            !(Singleton<GameManager>.Instance.SavedData.settingsData.firstSocialPrompted) &&
            !CarnageOnlineManager.Instance.IsLinkedWithWrapper())
        {
            Singleton<GameManager>.Instance.SavedData.settingsData.firstSocialPrompted = true;
            BentoSocialUI.PushScreenIfNotOnTop<CreateAccountScreen>();
            Singleton<GameManager>.Instance.SavedData.SaveSettingsData();
        }

        // The ticker is tagged with this screen's name and given a first-check delay of 10 and a
        // repeat value of 120 before it starts.
        m_InvitationsTicker.ActiveScreenName = "campaign_screen";
        m_InvitationsTicker.FirstInvitationsCheckDelay = 10;
        m_InvitationsTicker.CheckForInvitationsSeconds = 120;
        m_InvitationsTicker.StartTicker();

        Singleton<FriendsList>.Instance.RefreshFriends();

        // Mission start from the popup, controller input, player-bar buttons and HUD-focus
        // requests all reach this screen through the event bus.
        Singleton<EventBus>.Instance.SetListener<OnStartMissionClick>(StartMission);
        Singleton<EventBus>.Instance.SetListener<OnControllerStickMove>(HandleControllerStickMoved);
        Singleton<EventBus>.Instance.SetListener<OnControllerButtonPress>(HandleControllerButtonPress);

        Singleton<EventBus>.Instance.SetListener<OnPlayerBarBackButtonClicked>(HandlePlayerBarBackButtonClicked);
        Singleton<EventBus>.Instance.SetListener<OnPlayerBarStoreButtonClicked>((sender, args) => GameLogicFunctions.SwitchToPurchaseScreen());
        Singleton<EventBus>.Instance.SetListener<OnCampaignMapHUDFocus>(HandleCampaignMapHUDFocus);
        // Binds the dragger to the current map's movable content, sprite bounds and panel.
        // SwapFloorsCompleted repeats this binding after a floor switch replaces the map.
        m_mapDragger.target = CampaignFloorManager.Instance.CurrentMap.m_mapContentToMove.transform;
        m_mapDragger.contentRect = CampaignFloorManager.Instance.CurrentMap.m_mapSprite;
        m_mapDragger.panelRegion = CampaignFloorManager.Instance.CurrentMap.GetComponent<UIPanel>();

        //Update focus stuff depending on whether we played a game session or not
        if (Singleton<GameManager>.Instance.SessionData.leftCampaignToPlayGame)
        {
            // Coming back from a game, map focus is entered instantly, so the map is already
            // centred on the focus node when the unlock animation starts after LateUpdate and
            // OnReturn.
            SetCampaignComponentFocusAnimated(CampaignComponentFocus.CampaignFocusOnMap, true);
        }
        else
        {
            // The HUD branch of the focus switch never reads the instant flag, so false makes no
            // difference here.
            SetCampaignComponentFocusAnimated(CampaignComponentFocus.CampaignFocusOnHUD, false);
        }
        // Each manager acts only on a pending request: a quest reward, a fireteam badge or the PvP
        // navigation screen.
        Singleton<QuestManager>.Instance.ProcessQuestReward();
        Singleton<FireteamManager>.Instance.BadgeFireteamButtonIfRequested();
        Singleton<PvPManager>.Instance.PushNavigationScreenIfRequested();
	}

    // The portrait's render texture was made in Start and goes with the screen.
    void OnDestroy()
    {
        UITexture portraitTexture = m_characterPortrait != null ? m_characterPortrait.GetComponent<UITexture>() : null;
        if (portraitTexture != null && portraitTexture.mainTexture is RenderTexture)
        {
            Destroy(portraitTexture.mainTexture);
        }
    }

	/// <summary>
	/// Fires the exit_scene event on the audio controller when one exists. Like the two callbacks
	/// below, it returns NoOp to the transition manager.
	/// </summary>
	public TransitionManager.AsyncLoadOp OnUnloadScene(TransitionManager.TransitionParams transition)
	{
        if (SingletonMonoBehaviour<AudioController>.Instance != null)
        {
            m_rulesHandle.FireEvent("exit_scene", SingletonMonoBehaviour<AudioController>.Instance.gameObject);
        }

		return TransitionManager.AsyncLoadOp.NoOp;
	}

	public TransitionManager.AsyncLoadOp OnLoadSceneAssets(TransitionManager.TransitionParams transition)
	{
		return TransitionManager.AsyncLoadOp.NoOp;
	}
	
	public TransitionManager.AsyncLoadOp OnLoadingSceneComplete(TransitionManager.TransitionParams transition)
	{
		return TransitionManager.AsyncLoadOp.NoOp;
	}


	public void RefreshCompaignScreen()
	{
	}

	public void Update()
	{
    }

    const int m_maxFramesWithoutCenteredNode = 3;
    /// <summary>
    /// Nodes found unlocked but not yet shown, in the order SetupNodeVisually added them. The
    /// unlock paths consume them, and floor switches, the end of the animation coroutine and
    /// ClearCurrentCharactorLastMission empty the list.
    /// </summary>
    List<GameObject> newNodes = new List<GameObject>();
    /// <summary>
    /// Set by the HUD-focus event. It makes OnReturn apply unlocks at once and end in HUD focus
    /// instead of running the animated sequence.
    /// </summary>
    private bool HUDNeedsUpdate;
    /// <summary>
    /// True while a floor switch started by SwitchToMap is under way. It makes SwitchFloorFlow show
    /// the named floor and makes CheckFOrNodeRegistration skip the reward refresh; the latter
    /// resets it.
    /// </summary>
    private bool mapbuttonpressed;

    /// <summary>
    /// Acts only while the top screen's exact type is CampaignScreenContext, after the frame delay
    /// above. Each frame it makes sure the character has a focus node on this floor. When
    /// ChooseRecentNode finds nothing, null is stored and the choice is tried again on the next
    /// frame.
    /// </summary>
    public void LateUpdate()
    {
        if (ScreenManager.Instance.GetTopScreen().GetType() == typeof(CampaignScreenContext))
        {
            if (m_framesSkippedBeforeNodesAnimation < m_framesToSkipBeforeNodesAnimation)
            {
                ++m_framesSkippedBeforeNodesAnimation;
            }
            else
            {
                string characterName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
                if (gameManager.SessionData.GetFocusMapNode(characterName, CampaignFloorManager.Instance.GetCurrentFloor()) == null)
                {
                    gameManager.SessionData.SetFocusMapNode(characterName, CampaignFloorManager.Instance.GetCurrentFloor(), ChooseRecentNode());
                }

                // Runs once per floor load. After a game session it clears the session flag, arms
                // animationFlow and pushes InventoryScreen; the unlock animation then starts from
                // OnReturn when that screen closes.
                if (!m_nodesAnimationRan)
                {
                    //visually unlock nodes that have become available since the player left
                    if (gameManager.SessionData.leftCampaignToPlayGame)
                    {
                        gameManager.SessionData.leftCampaignToPlayGame = false;
                        animationFlow = true;

                        if (ScreenManager.Instance.GetTopScreen().GetType() != typeof(InventoryScreen))
                            ScreenManager.Instance.PushScreen<InventoryScreen>();


                    }
                    else
                    {
                        // Without a finished game session, new nodes skip the animation and go
                        // straight to SetComplete(null). Entries whose objects have been destroyed
                        // compare equal to null and are skipped.
                        foreach (GameObject newNode in newNodes)
                        {
                            if (newNode == null)
                                continue;
                            var nodeButton = newNode.GetComponent<NodeButton>();
                            nodeButton.SetComplete(null);
                        }
                    }

                    m_nodesAnimationRan = true;

                }
            }
        }
    }

    /// <summary>
    /// Lets CheckFOrNodeRegistration rearm the one-time LateUpdate pass after a floor reload.
    /// </summary>
    public void ChangeNodesAnimationRanStatus(bool status)
    { 
            m_nodesAnimationRan = status;
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);

        //Update focus stuff depending on whether we played a game session or not
        if (animationFlow && fromScreen.GetType() == typeof(InventoryScreen))
        {
            // Acts only when returning from the inventory screen with animationFlow armed and the
            // map focused. Each of the three paths clears animationFlow, so it runs once. The
            // checks read levelProgress[0], so at least one level progress entry must exist.
            if (m_campaignComponentFocus != CampaignComponentFocus.CampaignFocusOnHUD)
            {
                // The usual case, with missions recorded and no HUD request, gets the full
                // animated sequence in BeginCampaignNodesAnimationFlow.
                if (!HUDNeedsUpdate && CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.levelProgress[0].missions != null)
                {
                    animationFlow = false;
                    StartCoroutine(BeginCampaignNodesAnimationFlow());
                }
                else if (HUDNeedsUpdate)
                {
                    // HUD requested: stars are shown and nodes unlocked without waiting on any
                    // animation, the focus node moves, and the screen returns to HUD focus.
                    animationFlow = false;
                    HUDNeedsUpdate = false;
                    string characterName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
                    NodeButton nb;
                    GameObject currentNodeObject = Singleton<CampaignManager>.Instance.GetGameObjectFromNode(gameManager.SessionData.GetFocusMapNode(characterName,CampaignFloorManager.Instance.GetCurrentFloor()), out nb);
                    CampaignNodeButton currentNodeButton = nb as CampaignNodeButton;
                    if (gameManager.SessionData.CompletedLevelStarsChanged)
                    {
                        currentNodeButton.ShowStarsWithoutAnimation();
                        gameManager.SessionData.CompletedLevelStarsChanged = false;
                    }
                    foreach (GameObject newNodeObject in newNodes)
                    {
                        CampaignNodeButton newNodeButton = newNodeObject.GetComponent<CampaignNodeButton>();
                        if (newNodeButton == null)
                            continue;
                        newNodeButton.GrowNodeLink();
                        newNodeButton.AnimateUnlocking();
                        // The focus moves to a new node when it is the only one or lies on the
                        // main campaign path. If several main-path nodes unlock, the last one in
                        // the list keeps the focus.
                        if (newNodes.Count == 1 || newNodeButton.IsOnMainCampaignPath())
                        {
                            gameManager.SessionData.SetFocusMapNode(characterName, CampaignFloorManager.Instance.GetCurrentFloor(), newNodeButton.node);
                        }
                    }
                    SetCampaignComponentFocusAnimated(CampaignComponentFocus.CampaignFocusOnHUD, true);

                }
                else if (CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.levelProgress[0].missions == null)
                {
                    // With no mission progress yet, the unlock animation plays on each new node,
                    // and links, stars and focus are left unchanged.
                    animationFlow = false;
                        foreach (GameObject newNodeObject in newNodes)
                        {
                            CampaignNodeButton newNodeButton = newNodeObject.GetComponent<CampaignNodeButton>();
                            if (newNodeButton == null)
                                continue;
                            newNodeButton.AnimateUnlocking();
                        }
                    }
            }
            
        }
    }

    /// <summary>
    /// Empties newNodes only, which drops any pending unlock animations.
    /// </summary>
    public void ClearCurrentCharactorLastMission()
    {
        newNodes.Clear();
    }

    /// <summary>
    /// Plays the post-game sequence while map input is blocked by the blocker, the disabled
    /// scroller and the disabled gamepad, all restored at the end. Stars on the played node animate
    /// first. Each new node then grows its link, the map pans to it when it qualifies, and it
    /// animates its unlock before the next node starts.
    /// </summary>
    IEnumerator BeginCampaignNodesAnimationFlow()
    {
        string characterName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
        NodeButton nb;
        GameObject currentNodeObject = Singleton<CampaignManager>.Instance.GetGameObjectFromNode(gameManager.SessionData.GetFocusMapNode(characterName, CampaignFloorManager.Instance.GetCurrentFloor()), out nb);
        CampaignNodeButton currentNodeButton = nb as CampaignNodeButton;

        MapBlocker.SetActive(true);
        m_CampaignMapScroller.enabled = false;
        if(GamepadManager.Instance != null)
        {
            GamepadManager.Instance.DisableGamepad();
        }
        //If the map is in focus, refocus it instantly
        if (m_campaignComponentFocus == CampaignComponentFocus.CampaignFocusOnMap)
        {

            //Put map in focus
            SetCampaignComponentFocusAnimated(CampaignComponentFocus.CampaignFocusOnMap, true);

            //Wait for map animation to finish
            while (CampaignFloorManager.Instance.CurrentMap.IsAnimatingScrolling)
            {
                yield return null;
            }
        }


        //Wait until this screen is on top
        while (ScreenManager.Instance.GetTopScreen() != this)
            yield return null;

        //Animate star change if it affected current level
        if (gameManager.SessionData.CompletedLevelStarsChanged)
        {
            // The stars-changed flag is cleared as soon as the star animation starts, so a later
            // pass does not animate the same stars again.
            currentNodeButton.AnimateGiveStars();
            gameManager.SessionData.CompletedLevelStarsChanged = false;
            while (currentNodeButton.IsAnimatingStars())
            {
                yield return null;
            }
        }


        //Loop all newNode's in order
        foreach (GameObject newNodeObject in newNodes)
        {
            // Objects without a CampaignNodeButton are skipped.
            CampaignNodeButton newNodeButton = newNodeObject.GetComponent<CampaignNodeButton>();
            if (newNodeButton == null)
                continue;

            //Grow link backwards
            newNodeButton.GrowNodeLink();

            //Check if node is on the main campaign path
            if (newNodes.Count == 1 || newNodeButton.IsOnMainCampaignPath())
            {
                // The map moves by current minus new, so the new node ends where the current node
                // was on screen. For example, with current at (0,0) and new at (3,1), the map
                // shifts by (-3,-1) and the marker by (3,1), both over LinkGrowthTime; z is zeroed
                // so depth stays the same.
                Vector3 translateVector = (currentNodeObject.transform.position - newNodeObject.transform.position);
                translateVector.z = 0.0f;
                CampaignFloorManager.Instance.CurrentMap.TranslateByVectorAnimated(translateVector, CampaignNodeButton.LinkGrowthTime);
                m_mapMarker.TranslateByVectorAnimated(-translateVector, CampaignNodeButton.LinkGrowthTime);
            }

            //Wait until link finishes growing and focus animation completes
            while (newNodeButton.IsNodeLinkGrowing() || CampaignFloorManager.Instance.CurrentMap.IsAnimatingScrolling || m_mapMarker.IsAnimatingSliding)
            {
                yield return null;
            }

            //Animate node becoming available
            newNodeButton.AnimateUnlocking();

            //Wait until node finishes becoming available
            while (newNodeButton.IsAnimatingUnlocking())
            {
                yield return null;
            }
            // The character's focus node for this floor moves to the new node only after its
            // unlock animation has finished.
            if (newNodes.Count == 1 || newNodeButton.IsOnMainCampaignPath())
            {
                gameManager.SessionData.SetFocusMapNode(characterName, CampaignFloorManager.Instance.GetCurrentFloor(), newNodeButton.node);
            }
        }

        if (GamepadManager.Instance != null)
        {
            GamepadManager.Instance.EnableGamepad();
        }
        m_CampaignMapScroller.enabled = true;
        MapBlocker.SetActive(false);
        // The list is cleared only after every node has been processed, so OnReturn and LateUpdate
        // see nothing left over.
        newNodes.Clear();
        yield break;
    }

    /// <summary>
    /// Has three branches: HUD (the instant flag is ignored), animated map focus and instant map
    /// focus. The scroller is disabled on entry and re-enabled only by the map branches, so in HUD
    /// focus it stays off. Every call ends by sending OnCampaignMapFocusChanged with the requested
    /// focus, and onboarding receives the focus name as a rule event.
    /// </summary>
    void SetCampaignComponentFocusAnimated(CampaignComponentFocus focus, bool instant = false)
    {
        if (Singleton<OnboardingManager>.Exists)
        {
            Singleton<OnboardingManager>.Instance.RunRuleEventOnChallenges(focus.ToString());
        }

        float duration = 0.0f;
        m_CampaignMapScroller.enabled = false;

        //Map not in focus
        if (focus == CampaignComponentFocus.CampaignFocusOnHUD)
        {
            crossHairParent.SetActive(false);
            MapBlocker.SetActive(false);
            m_mapMarker.gameObject.SetActive(false);
            m_mapDragger.enabled = false;

            //Hide nodes
            CampaignFloorManager.Instance.CurrentMap.HideNodesAnimated();

            //Center floor to initial campaign node
            CampaignFloorManager.Instance.CurrentMap.CenterToStartAnimated();

            //Start all tween effects in reverse by setting the animationCurve, and calling PlayReverse on each, and get duration as max of all as well
            foreach (UITweener tweener in m_mapFocusEffectTweenCurves.Keys)
            {
                // The duration becomes the longest tweener duration, so the delayed FocusChanged
                // call fires after every tween has ended. With tweeners of 0.3 and 0.5 seconds it
                // waits 0.5 seconds. Reverse play uses the flipped Second curve.
                duration = Mathf.Max(duration, tweener.duration);
                tweener.animationCurve = m_mapFocusEffectTweenCurves[tweener].Second;
                tweener.PlayReverse();
            }

            //Update map in focus
            m_campaignComponentFocus = CampaignComponentFocus.CampaignFocusOnHUD;
            // The scroller learns about the change only after the reverse tweens finish.
            StartCoroutine(Coroutines.Delay(duration, () => m_CampaignMapScroller.FocusChanged(false)));

            //Animate campaign map entered component
            enterMapComponent.PlayReverse();

            // Gives gamepad selection back to the HUD object recorded on leaving it, or to the
            // screen's default.
            RestoreHUDSelection();
        }
        //Map in focus
        else if (focus == CampaignComponentFocus.CampaignFocusOnMap && instant == false)
        {
            // Must run before the focus field changes to map, because RecordHUDSelection records
            // only while the focus is still HUD.
            RecordHUDSelection();

            crossHairParent.SetActive(true);

            //Start all tween effects by setting the animationCurve, and calling PlayForward on each, and get duration as max of all as well
            foreach (UITweener tweener in m_mapFocusEffectTweenCurves.Keys)
            {
                duration = Mathf.Max(duration, tweener.duration);
                tweener.animationCurve = m_mapFocusEffectTweenCurves[tweener].First;
                tweener.PlayForward();
            }

            CampaignFloorManager.Instance.CurrentMap.ShowNodesAnimated();

            string characterName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
            NodeButton nb;
            GameObject startObject = Singleton<CampaignManager>.Instance.GetGameObjectFromNode(gameManager.SessionData.GetFocusMapNode(characterName, CampaignFloorManager.Instance.GetCurrentFloor()), out nb);
            CampaignNodeButton startButton = nb as CampaignNodeButton;

            m_mapMarker.gameObject.SetActive(true);
            m_mapMarker.AppearAboveButton(startButton);

            //Center floor to initial campaign node
            Vector3 translateVector = m_crossHair.transform.position - startButton.gameObject.transform.position;
            translateVector.z = 0.0f;
            CampaignFloorManager.Instance.CurrentMap.TranslateByVectorAnimated(translateVector);

            //Update map in focus
            m_campaignComponentFocus = CampaignComponentFocus.CampaignFocusOnMap;
            // Enables the dragger only once TouchesCleared returns true, so a touch still held
            // from the gesture that switched focus does not start a drag.
            StartCoroutine(Coroutines.WaitForCondition(() => TouchesCleared(), () => m_mapDragger.enabled = true, 0));
            StartCoroutine(Coroutines.Delay(duration, () => m_CampaignMapScroller.FocusChanged(true)));
            m_CampaignMapScroller.enabled = true;
            enterMapComponent.Play();
        }
        else if (focus == CampaignComponentFocus.CampaignFocusOnMap && instant == true)
        {
            crossHairParent.SetActive(true);
            RecordHUDSelection();
            //Start all tween effects at end right now by setting the animationCurve, setting duration to 0, then calling PlayForward, and setting back the duration when they're all done
            foreach (UITweener tweener in m_mapFocusEffectTweenCurves.Keys)
            {
                // Each tweener's duration is set to 0 so it jumps to its end, and a one-shot
                // onFinished delegate puts the original duration back for later animated switches.
                float originalDuration = tweener.duration;
                tweener.duration = 0.0f;
                tweener.animationCurve = m_mapFocusEffectTweenCurves[tweener].First;
                EventDelegate.Add(tweener.onFinished, () => { tweener.duration = originalDuration; }, true);
                tweener.PlayForward();
            }
            m_mapDragger.enabled = true;
            
            CampaignFloorManager.Instance.CurrentMap.ShowNodes();

            string characterName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
            NodeButton nb;
            GameObject startObject = Singleton<CampaignManager>.Instance.GetGameObjectFromNode(gameManager.SessionData.GetFocusMapNode(characterName, CampaignFloorManager.Instance.GetCurrentFloor()), out nb);
            CampaignNodeButton startButton = nb as CampaignNodeButton;

            m_mapMarker.gameObject.SetActive(true);
            m_mapMarker.AppearAboveButton(startButton);

            //Center floor to initial campaign node instantly
            Vector3 translateVector = m_crossHair.transform.position - startButton.gameObject.transform.position;
            translateVector.z = 0.0f;
            // A duration of 0 moves the map to centre the focus node at the crosshair at once.
            CampaignFloorManager.Instance.CurrentMap.TranslateByVectorAnimated(translateVector, 0.0f);

            //Update map in focus
            m_campaignComponentFocus = CampaignComponentFocus.CampaignFocusOnMap;

            m_CampaignMapScroller.enabled = true;
            m_CampaignMapScroller.FocusChanged(true);
            // Hides the entered-map component by setting its panel alpha to 0 directly instead of
            // playing its tween.
            enterMapComponent.GetComponent<UIPanel>().alpha = 0.0f;
        }

        Singleton<EventBus>.Instance.Send(new OnCampaignMapFocusChanged { NewCampaignFocus = focus });
    }

    /// <summary>
    /// While the details popup is on top, a click only closes the popup and the focus stays as it
    /// is. Otherwise a click from HUD focus enters map focus and announces OnEnterCampaignMap.
    /// </summary>
    public void OnMapClicked()
    {
        if (ScreenManager.Instance.GetTopScreen().GetType() == typeof(MissionDetailsPopup))
        {
            //pop this screen and get back to the map or mission popup
            if (ScreenManager.Instance.GetTopScreen().GetType() == typeof(MissionDetailsPopup))
            {
                ScreenManager.Instance.PopScreen<MissionDetailsPopup>();
            }

            return;
        }

        //Transition to CampaignFocusOnMap if we're in CampaignFocusOnHUD
        if (ScreenManager.Instance.GetTopScreen() == this && m_campaignComponentFocus == CampaignComponentFocus.CampaignFocusOnHUD)
        {
            SetCampaignComponentFocusAnimated(CampaignComponentFocus.CampaignFocusOnMap);

            Singleton<EventBus>.Instance.Send(new OnEnterCampaignMap());
       }
    }

    /// <summary>
    /// Does not switch focus itself. It closes the popup and sets HUDNeedsUpdate, which OnReturn
    /// later reads to take the immediate path that ends in HUD focus.
    /// </summary>
    public void HandleCampaignMapHUDFocus(object sender, OnCampaignMapHUDFocus args)
    {
        if (ScreenManager.Instance.GetTopScreen().GetType() == typeof(MissionDetailsPopup))
        {
            ScreenManager.Instance.PopScreen<MissionDetailsPopup>();
        }
        HUDNeedsUpdate = true;
    }

    /// <summary>
    /// The back button closes the details popup first. Only when this screen is on top in map focus
    /// does it go back to HUD; from HUD focus it does nothing.
    /// </summary>
    public void HandlePlayerBarBackButtonClicked(object sender, OnPlayerBarBackButtonClicked args)
    {
        if (ScreenManager.Instance.GetTopScreen().GetType() == typeof(MissionDetailsPopup))
        {
            ScreenManager.Instance.PopScreen<MissionDetailsPopup>();
            return;
        }
        if ((ScreenManager.Instance.GetTopScreen() == this) && (m_campaignComponentFocus == CampaignComponentFocus.CampaignFocusOnMap))
        {
            SetCampaignComponentFocusAnimated(CampaignComponentFocus.CampaignFocusOnHUD);
        }
    }

    /// <summary>
    /// Returns early when another screen is on top or when the left stick moves during map focus,
    /// because the map's own scroller handles that input.
    /// </summary>
    private void HandleControllerStickMoved(object sender, OnControllerStickMove args)
    {
        //Only respond if we're currently displaying this screen.
        if (ScreenManager.Instance.GetTopScreen() != this)
        {
            return;
        }

        //If we're focused on the campaign map, the map will deal with this
        if (args.StickMoved == OnControllerStickMove.ControllerStickMoved.ControllerLeftStickMoved && m_campaignComponentFocus == CampaignComponentFocus.CampaignFocusOnMap)
        {
            return;
        }
    }

    GameObject m_lastSelectedHudObject = null;
    /// <summary>
    /// Records only with at least one gamepad connected and only while the HUD is focused. A
    /// selection that is, or contains, a CampaignNodeButton is dropped; the true argument includes
    /// inactive children in that check.
    /// </summary>
    private void RecordHUDSelection()
    {
        if (GamepadManager.Instance == null || GamepadManager.Instance.PadCount() < 1)
        {
            return;
        }

        if (this.m_campaignComponentFocus == CampaignComponentFocus.CampaignFocusOnHUD)
        {
            m_lastSelectedHudObject = UICamera.selectedObject;
            //If the user had a map node selected, ignore it when getting back to the hud
            if (m_lastSelectedHudObject != null && m_lastSelectedHudObject.GetComponentInChildren<CampaignNodeButton>(true) != null)
            {
                m_lastSelectedHudObject = null;
            }
        }
    }

    /// <summary>
    /// Without a recorded object, selection falls back to the screen's selectOnPush target. Nothing
    /// happens when no gamepad is connected.
    /// </summary>
    private void RestoreHUDSelection()
    {
        if (GamepadManager.Instance == null || GamepadManager.Instance.PadCount() < 1)
        {
            return;
        }

        if (m_lastSelectedHudObject != null)
        {
            UICamera.selectedObject = m_lastSelectedHudObject;
        }
        else
        {
            UICamera.selectedObject = gameObject.GetComponent<UIScreenKeyNavigation>().selectOnPush.gameObject;
        }
    }

    /// <summary>
    /// D-pad presses are passed on as left-stick moves, so they follow the same rules as the stick.
    /// </summary>
    private void HandleControllerButtonPress(object sender, OnControllerButtonPress args)
    {
        if (args.PressedButton == ControllerButtons.DPadDown
            || args.PressedButton == ControllerButtons.DPadUp
            || args.PressedButton == ControllerButtons.DPadLeft
            || args.PressedButton == ControllerButtons.DPadRight)
        {
            HandleControllerStickMoved(sender,
                new OnControllerStickMove
                {
                    StickMoved = OnControllerStickMove.ControllerStickMoved.ControllerLeftStickMoved
                });
        }
    }

    /// <summary>
    /// Pinching in enters animated map focus, but only from HUD focus.
    /// </summary>
    private void HandlePinchZoomIn()
    {
        if (m_campaignComponentFocus == CampaignComponentFocus.CampaignFocusOnHUD)
        {
            SetCampaignComponentFocusAnimated(CampaignComponentFocus.CampaignFocusOnMap);
        }
    }

    /// <summary>
    /// Pinching out from map focus first pops every screen above this one, passing false, and then
    /// returns to HUD.
    /// </summary>
    private void HandlePinchZoomOut()
    {
        if (m_campaignComponentFocus == CampaignComponentFocus.CampaignFocusOnMap)
        {
            ScreenManager.Instance.PopAllScreensAbove<CampaignScreenContext>(false);
            SetCampaignComponentFocusAnimated(CampaignComponentFocus.CampaignFocusOnHUD);
        }
    }

    /// <summary>
    /// Returns true on devices without touch support. Otherwise it is true only when every touch
    /// has ended or been cancelled, which includes the case of no touches at all.
    /// </summary>
    bool TouchesCleared()
    {
        if (!Input.touchSupported)
            return true;
        foreach (var touch in Input.touches)
        {
            if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Makes three passes in priority order over the campaign's node list. Each pass skips nodes
    /// whose first mission type contains "maptransfer" (case-insensitive) and nodes on another
    /// floor. Pass one takes the node saved as last shown for this floor if it carries the
    /// character's name tag; visibility and "allCharacters" are not checked there. Pass two takes
    /// the first visible, available and incomplete node, and pass three the first visible and
    /// available one. Every pass also needs the node's GameObject to be active. Returns null when
    /// all three find nothing.
    /// </summary>
    private Rules.Node ChooseRecentNode()
    {
        NodeButton nb;
        XHashSet<string> currentFloorNames = new XHashSet<string>();
        currentFloorNames.Add(CampaignFloorManager.Instance.GetCurrentFloorName());

        string characterName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
        foreach (Node node in gameManager.SessionData.currentCampaign.nodeList)
        {
            if (node.missionList[0].type.ToLower().Contains("maptransfer")  || !currentFloorNames.Contains(node.map) || !node.tags.Contains(characterName))
                continue;

            int lastLevelNodeShown;
            if (Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.lastLevelShownID.TryGetValue(CampaignFloorManager.Instance.GetCurrentFloor(), out lastLevelNodeShown) && lastLevelNodeShown == node.id)
            {
                GameObject nodeObject = Singleton<CampaignManager>.Instance.GetGameObjectFromNode(node, out nb);
                if (nodeObject != null && nodeObject.activeSelf)
                {
                    return node;
                }
            }
        }

        foreach (Node node in gameManager.SessionData.currentCampaign.nodeList)
        {
            if (node.missionList[0].type.ToLower().Contains("maptransfer") || !currentFloorNames.Contains(node.map) || !IsNodeVisible(node))
                continue;

            if (Singleton<CampaignManager>.Instance.IsNodeAvailable(node) && !Singleton<CampaignManager>.Instance.IsNodeComplete(node))
            {
                GameObject nodeObject = Singleton<CampaignManager>.Instance.GetGameObjectFromNode(node, out nb);
                if (nodeObject != null && nodeObject.activeSelf)
                {
                    return node;
                }
            }
        }

        foreach (Node node in gameManager.SessionData.currentCampaign.nodeList)
        {
            if (node.missionList[0].type.ToLower().Contains("maptransfer") || !currentFloorNames.Contains(node.map) || !IsNodeVisible(node))
                continue;

            if (Singleton<CampaignManager>.Instance.IsNodeAvailable(node))
            {
                GameObject nodeObject = Singleton<CampaignManager>.Instance.GetGameObjectFromNode(node, out nb);
                if (nodeObject != null && nodeObject.activeSelf)
                {
                    return node;
                }
            }

        }

        return null;
    }

    /// <summary>
    /// Places the player model at the anchor and activates it; m_InventoryPlayer must already be
    /// set.
    /// </summary>
    private void PositionInventoryPlayer()
    {
        m_InventoryPlayer.go.transform.position = m_playerModelPosition.transform.position;
        m_InventoryPlayer.go.SetActive(true);
    }

    /// <summary>
    /// Writes the character level and saved campaign progress into the account metadata as strings,
    /// then pushes them with UpdateLocalUserMetaData. The skier avatar is shown only when the
    /// player is offline.
    /// </summary>
    private void SetupPlayerOnlineUserData()
    {
        var level = CarnageOnlineManager.Instance.Client.ActiveCharacterLevel.ToString();
        var campaignLevel = Convert.ToString(Singleton<GameManager>.Instance.SavedData.CampaignData.myCampaignProgress);

        GameAccountManager.Instance.AccountsClient.loginResponse.user.meta["Level"] = level;
        GameAccountManager.Instance.AccountsClient.loginResponse.user.meta["CampaignLevel"] = campaignLevel;

        CarnageOnlineManager.Instance.UpdateLocalUserMetaData();

        if (CarnageOnlineManager.Instance.IsLoggedIn())
        {
            skier.SetActive(false);
        }
        else
        {
            skier.SetActive(true);
            skier.transform.position = Singleton<CampaignManager>.Instance.GetAvatarPosition(Singleton<GameManager>.Instance.SavedData.CampaignData.myCampaignProgress);
        }
    }

    /// <summary>
    /// Stores each friend's CampaignLevel, converted with Convert.ToInt32, in the campaign data.
    /// Friends without that key are skipped, and a value that is not a number makes the conversion
    /// throw.
    /// </summary>
    private void SetupFriendOnlineUserData()
    {
        if ((Singleton<FriendsList>.Instance.Friends != null) && (Singleton<FriendsList>.Instance.Friends.Count > 0)) // friends
        {
            foreach (UserInfo user in Singleton<FriendsList>.Instance.Friends.Values)
            {
                if (user.meta.ContainsKey("CampaignLevel"))
                {
                    int campaignLevel = Convert.ToInt32(user.meta["CampaignLevel"]);

                    Singleton<GameManager>.Instance.SavedData.CampaignData.SetFriendData(user.id, campaignLevel);
                }
            }
        }
    }

    /// <summary>
    /// A mission whose data names a floor acts as a floor switch, and nothing is selected. Any
    /// other mission fills the session data with the scene, campaign, mission and node, moves the
    /// focus node and opens a fresh details popup.
    /// </summary>
    public void SelectMission(CampaignManager.MissionDesc missionDesc)
    {
        // The map stays empty unless GetMaybe yields a floor name for the "floor" key.
        string map = "";
        map = missionDesc.mission.data.GetMaybe("floor", map);


        string characterName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;

        if (!string.IsNullOrEmpty(map))
        {
            SwitchToMap(map);
        }
        else
        {


            currentSelectedMission = missionDesc;
            gameManager.SessionData.sceneDefinitionName = missionDesc.mission.content;
            gameManager.SessionData.currentScene = RulesManager.Instance().GetByName<Scene>(missionDesc.mission.content);
            gameManager.SessionData.currentCampaign = missionDesc.campaign;
            gameManager.SessionData.currentMission = missionDesc.mission;
            gameManager.SessionData.currentNode = missionDesc.node;
            Singleton<GameManager>.Instance.SessionData.SetFocusMapNode(characterName, CampaignFloorManager.Instance.GetCurrentFloor(), missionDesc.node);
            gameManager.SessionData.currentNodeID = missionDesc.node.id;

            //set current
            if (gameManager.SessionData.currentMission != null)
            {
                // Only challenges tagged "skull" are kept, and the first of them becomes current
                // at index 0 of this filtered list. If none is tagged, indexing the empty list
                // throws. Gameplay for it is generated against the player object.
                List<Challenge> mainMissions = new List<Challenge>();

                for (int i = 0; i < gameManager.SessionData.currentMission.challengeList.Count; i++)
                {
                    if (gameManager.SessionData.currentMission.challengeList[i].tags.Contains("skull"))
                    {
                        mainMissions.Add(gameManager.SessionData.currentMission.challengeList[i]);
                    }
                }

                gameManager.SessionData.currentChallengeIndex = 0;
                gameManager.SessionData.currentChallenge = mainMissions[gameManager.SessionData.currentChallengeIndex];
                gameManager.SessionData.currentChallengeGameplay = (gameManager.SessionData.currentChallenge.GenerateGameplay(Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go));
            }


            Singleton<OnboardingManager>.Instance.RunMissionSelectedOpen();

            NodeButton nb;
            GameObject startObject = Singleton<CampaignManager>.Instance.GetGameObjectFromNode(missionDesc.node, out nb);
            CampaignNodeButton startButton = nb as CampaignNodeButton;
            m_mapMarker.AppearAboveButton(startButton);

            //Change to mission details popup
            if (ScreenManager.Instance.GetTopScreen().GetType() == typeof(MissionDetailsPopup))
            {
                ScreenManager.Instance.PopScreen<MissionDetailsPopup>();
            }
            
            // The game mode is set from the node before the popup is pushed.
            Singleton<GameModeManager>.Instance.SetCurrentModeByNode(missionDesc.node);
            ScreenManager.Instance.PushScreen<MissionDetailsPopup>();

        }
    }

    /// <summary>
    /// Turns on the link only for available nodes whose button is exactly CampaignNodeButton; a
    /// subclass fails the type comparison.
    /// </summary>
    public void SetVisualLink(GameObject node, Rules.Node campaignNode)
    {
        if (Singleton<CampaignManager>.Instance.IsNodeAvailable(campaignNode))
        {
            var baseNode = node.GetComponent<NodeButton>();
            if (baseNode != null && baseNode.GetType() == typeof(CampaignNodeButton))
            {
                (baseNode as CampaignNodeButton).EnableNodeLink(true);
            }
        }
    }

    /// <summary>
    /// Decides the node's state and drives its button. Invisible nodes stay HIDDEN, and unavailable
    /// ones become LOCKED. Available incomplete nodes are UNLOCKED_NEW, lowered to UNLOCKED once
    /// shown unless the name contains "transfer". Completed nodes are FINISHED, or
    /// FINISHED_EVERYTHINGFOUND when their button reports everything found. The state is applied
    /// only when GetActiveMission returns a mission, and the method returns true either way.
    /// </summary>
    public bool SetupNodeVisually(Rules.Node node, GameObject nodeObject, NodeButton nodeButton)
    {
        NodeState state = NodeState.HIDDEN;
        bool visible = true;

        if (!IsNodeVisible(node))
        {
            visible = false;
        }

        if (visible)
        {
            if (Singleton<CampaignManager>.Instance.IsNodeAvailable(node) == false)
            {
                state = NodeState.LOCKED;
            }
            else
            {
                // Creates a LevelProgress record for an available node that has none yet, so the
                // HasLevelBeenShown calls below always have one.
                LevelProgress lp = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.GetLevelProgressForID(node.id);
                if (lp == null)
                {
                    lp = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.CreateLevelProgress(node.id);
                }
                Dictionary<int, int> lastLevelNodesShown = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.lastLevelShownID;
                int currentFloor = CampaignFloorManager.Instance.GetCurrentFloor();
                // The first available node set up on a floor becomes that floor's default
                // last-shown node. Later nodes never replace it because the key already exists;
                // StartMission overwrites it.
                if (!lastLevelNodesShown.ContainsKey(currentFloor))
                    lastLevelNodesShown.Add(currentFloor, node.id);
                

                bool completed = Singleton<CampaignManager>.Instance.IsNodeComplete(node);
                if (!completed)
                {
                    state = NodeState.UNLOCKED_NEW;
                    // For example, a node named "Transfer_A" stays UNLOCKED_NEW even after it has
                    // been shown, and the UNLOCKED_NEW case below never adds it to newNodes.
                    if (!node.name.ToLower().Contains("transfer") && lp.HasLevelBeenShown())
                    {
                        state = NodeState.UNLOCKED;
                    }

                    if (nodeButton.GetType() == typeof(CampaignNodeButton) && !node.name.ToLower().Contains("transfer"))
                    {
                        ((CampaignNodeButton)nodeButton).SetStarsEarned(0, 0);
                    }
                }
                else
                {
                    int stars = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.GetLevelProgressForID(node.id).totalLevelStars();
                    if (nodeButton is CampaignNodeButton)
                    {
                        // Stars animate from the old count only on the node just played. Going
                        // from 1 to 3 stars gives SetStarsEarned(3, 1); every other completed node
                        // gets (3, 3).
                        if (Singleton<GameManager>.Instance.SessionData.currentNodeID == node.id && Singleton<GameManager>.Instance.SessionData.CompletedLevelStarsChanged)
                            ((CampaignNodeButton)nodeButton).SetStarsEarned(stars, Singleton<GameManager>.Instance.SessionData.LastCompletedLevelPreviousStars);
                        else
                            ((CampaignNodeButton)nodeButton).SetStarsEarned(stars, stars);
                    }
                    state = NodeState.FINISHED;

                    //check if it's completed everything
                    if (nodeButton.GetType() == typeof(CampaignNodeButton))
                    {
                        if ((nodeButton as CampaignNodeButton).HasCompletedEverything())
                        {
                            state = NodeState.FINISHED_EVERYTHINGFOUND;
                        }

                    }
                    
                }

            }
        }
        else
        {
            if (!node.hideWhenUnavailable)
            {
                state = NodeState.HIDDEN;
            }
        }

        // Outputs the index of the active mission and the list of completed missions for the node.
        int active = 0;
        List<Mission> completedMissions;
        Mission activeMission = Singleton<CampaignManager>.Instance.GetActiveMission(node, out active, out completedMissions);

        if (activeMission != null)
        {

            // Stored even when nodeButton is null; the button calls below need a button.
            node.state = (int)state;
            LevelProgress lp = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.GetLevelProgressForID(node.id);
            if (nodeButton != null)
            {
                nodeButton.SetMissionsCompleted(node.missionList, completedMissions);
                switch (state)
                {
                    case NodeState.HIDDEN:
                        nodeButton.SetHidden(activeMission);
                        break;

                    case NodeState.FINISHED:

                        // The selected variant is used when this node's active mission is the one
                        // last selected.
                        if (Singleton<CampaignManager>.Instance.LastSelectedMission.mission == activeMission)
                            nodeButton.SetSelectedComplete(activeMission);
                        else
                            nodeButton.SetComplete(activeMission);
                        break;

                    case NodeState.LOCKED:

                        // The sprite is reset to undefined before the button is disabled.
                        nodeButton.activeSprite = NodeButton.BaseSprite.undefined;
                        nodeButton.SetDisabled(activeMission);
                        break;

                    case NodeState.UNLOCKED_NEW:

                        // Queued for the unlock animation only when the node is not a transfer and
                        // its level has not been shown.
                        if (!node.name.ToLower().Contains("transfer") && !lp.HasLevelBeenShown())
                        {
                            newNodes.Add(nodeButton.gameObject);
                        }

                        if (Singleton<CampaignManager>.Instance.LastSelectedMission.mission == activeMission)
                            nodeButton.SetSelectedInProgress(activeMission);
                        else
                            nodeButton.SetInProgress(activeMission);
                        break;

                    case NodeState.UNLOCKED:


                        if (Singleton<CampaignManager>.Instance.LastSelectedMission.mission == activeMission)
                            nodeButton.SetSelectedComplete(activeMission);
                        else
                            nodeButton.SetComplete(activeMission);
                        break;
                    // This state is only set for CampaignNodeButton instances, so the type check
                    // always passes here.
                    case NodeState.FINISHED_EVERYTHINGFOUND:
                        //Assume it's a node button
                        if (nodeButton.GetType() == typeof(CampaignNodeButton))
                            (nodeButton as CampaignNodeButton).SetEverythingFound(activeMission);
                        break;
                }
            }
        }

        return true;
    }

    public void OnPlayLevel(GameObject go)
    {
    }

    /// <summary>
    /// Saves the selected node as last shown for this floor; the indexer adds the key or replaces
    /// it. Campaign progress becomes the node id, so currentNode must already be set by
    /// SelectMission. leftCampaignToPlayGame tells Start and LateUpdate to run the post-game flow
    /// when the hub loads again.
    /// </summary>
    public void StartMission(object sender = null, OnStartMissionClick args = null)
    {
        if (CampaignFloorManager.Instance != null)
        {
            var lastLevelNodeViewed = Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.lastLevelShownID;
            lastLevelNodeViewed[CampaignFloorManager.Instance.GetCurrentFloor()] = gameManager.SessionData.currentNodeID;
        }
        Singleton<GameManager>.Instance.SavedData.CampaignData.myCampaignProgress = gameManager.SessionData.currentNode.id;

        //player left the map
        Singleton<GameManager>.Instance.SessionData.leftCampaignToPlayGame = true;

        Singleton<GameModeManager>.Instance.StartGameSession();
        CarnageLeanplum.LevelStarted();

    }

    /// <summary>
    /// Resets the selection in session data to its empty values, with -1 for the node id and
    /// challenge index and null elsewhere. It then clears the game mode and pops the popup.
    /// </summary>
    public void CloseMissionDetailsPanel()
    {
        currentSelectedMission = null;
        gameManager.SessionData.sceneDefinitionName = string.Empty;
        gameManager.SessionData.currentMission = null;
        gameManager.SessionData.currentNode = null;
        gameManager.SessionData.currentNodeID = -1;
        gameManager.SessionData.currentChallengeIndex = -1;
        gameManager.SessionData.currentChallenge = null;
        gameManager.SessionData.currentChallengeGameplay = null;
        Singleton<GameModeManager>.Instance.SetCurrentMode(null);
        ScreenManager.Instance.PopScreen<MissionDetailsPopup>();
    }

    public void OnReturnToMap()
    {

    }

    /// <summary>
    /// Ignores a request for the floor already shown; the name comparison is ordinal and
    /// case-sensitive. Otherwise it starts the fade chain: CampaignStartFading, then
    /// CampaignBetweenFading, SwitchFloorFlow, CheckFOrNodeRegistration and finally
    /// SwapFloorsCompleted.
    /// </summary>
    public void SwitchToMap(string mapName)
    {
        if (CampaignFloorManager.Instance.GetCurrentFloorName().Equals(mapName))
            return;

        mapbuttonpressed = true;

        m_NewFloorName = mapName;
        CampaignStartFading();
    }

    /// <summary>
    /// Shows a pending named floor directly, resets the one-time pass, the focus node and newNodes,
    /// and then fades back to clear. Unlike SwitchFloorFlow it does not wait for node registration.
    /// </summary>
    public void FadeToBlackCompleted()
    {
        if (CampaignFloorManager.Exists)
        {
            if (!string.IsNullOrEmpty(m_NewFloorName))
            {
                string characterName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
                m_nodesAnimationRan = false;
                m_framesSkippedBeforeNodesAnimation = 0;
                gameManager.SessionData.currentNode = null;
                gameManager.SessionData.SetFocusMapNode(characterName, CampaignFloorManager.Instance.GetCurrentFloor(), null);
                m_mapMarker.transform.parent = m_CampaignMapScroller.gameObject.transform.parent; //Move MapMarker (TargetSquare) to backbround. It'll be parented to the floor later in InitWithFocusMapNode.
                newNodes.Clear();

                CampaignFloorManager.Instance.ShowFloor(m_NewFloorName);


                SetCampaignComponentFocusAnimated(CampaignComponentFocus.CampaignFocusOnHUD);

                m_NewFloorName = "";
                m_currentMapNameLabel.text = LocManager.Instance.GetLocString(CampaignFloorManager.Instance.CurrentMap.m_mapNameLocId).ToUpper();
                PlayFloorAmbiance(CampaignFloorManager.Instance.GetCurrentFloor());
            }
        }

        TweenColor tweenObj = TweenColor.Begin(m_MapTransitionSprite.gameObject, 1.0f, new Color(0.0f, 0.0f, 0.0f, 0.0f));
        tweenObj.eventReceiver = this.gameObject;
        tweenObj.callWhenFinished = "SwapFloorsCompleted";
    }

    public void CampaignStartFading()
    {
        
        // The collider on the transition sprite is enabled and the gamepad disabled, so nothing
        // can be pressed during the fade.
        UnityEngine.BoxCollider mapCollider = m_MapTransitionSprite.gameObject.GetComponent<UnityEngine.BoxCollider>();
        if (mapCollider != null)
        {
            mapCollider.enabled = true;
        }
        if(GamepadManager.Instance != null)
        {
            GamepadManager.Instance.DisableGamepad();
        }


        // Fades to opaque black over one second. callWhenFinished names the next method as a
        // string, so renaming CampaignBetweenFading breaks the chain without a compile error.
        TweenColor tweenObj = TweenColor.Begin(m_MapTransitionSprite.gameObject, 1.0f, Color.black);
        tweenObj.eventReceiver = this.gameObject;
        tweenObj.callWhenFinished = "CampaignBetweenFading";
    }

    public void CampaignBetweenFading()
    {
        StartCoroutine(SwitchFloorFlow());

    }

    /// <summary>
    /// Runs while the screen is black. The focus node is cleared for the floor returned before the
    /// swap, which is the old floor. A named switch from SwitchToMap shows that floor; any other
    /// call goes to UpdateFloor.
    /// </summary>
    public IEnumerator SwitchFloorFlow()
    {
        string characterName = CarnageOnlineManager.Instance.Client.ActiveCharacterName;
        m_framesSkippedBeforeNodesAnimation = 0;
        gameManager.SessionData.SetFocusMapNode(characterName, CampaignFloorManager.Instance.GetCurrentFloor(), null);
        m_mapMarker.transform.parent = m_CampaignMapScroller.gameObject.transform.parent; //Move MapMarker (TargetSquare) to backbround. It'll be parented to the floor later by OnFocusNodeMoved.
        newNodes.Clear();

        //Switch floor
        if (mapbuttonpressed && !string.IsNullOrEmpty(m_NewFloorName))
        {
            CampaignFloorManager.Instance.ShowFloor(m_NewFloorName);
        }
        else
        {
            CampaignFloorManager.Instance.UpdateFloor();
        }

        SetCampaignComponentFocusAnimated(CampaignComponentFocus.CampaignFocusOnHUD);

        m_NewFloorName = "";
        m_currentMapNameLabel.text = LocManager.Instance.GetLocString(CampaignFloorManager.Instance.CurrentMap.m_mapNameLocId).ToUpper();
        PlayFloorAmbiance(CampaignFloorManager.Instance.GetCurrentFloor());

        // CampaignEndFading only starts the registration coroutine and yields one frame, so this
        // flow ends before the nodes finish registering.
        yield return StartCoroutine(CampaignEndFading());
    }

    public IEnumerator CampaignEndFading()
    {

        StartCoroutine(CheckFOrNodeRegistration());
        yield return null;
    }

    public IEnumerator CheckFOrNodeRegistration()
    {

        // Waits until the campaign manager reports no unregistered nodes, so the updates below see
        // the whole new floor.
        yield return new UnityEngine.WaitUntil(() => Singleton<CampaignManager>.Instance.NumOfNotRegisteredNodes <= 0);
        Singleton<CampaignManager>.Instance.EnableAllNodesDisableLinks();
        Singleton<CampaignManager>.Instance.UpdateAll();
        ChangeNodesAnimationRanStatus(false);
        // Refreshes the player bar, stars and rewards only for switches not started by
        // SwitchToMap; StartRewardsUpdate may push the daily reward popup.
        if (!mapbuttonpressed)
        {
            Singleton<EventBus>.Instance.Send(new RefreshPlayerBarEventArgs { AnimateChange = false });
            m_StarRewards.UpdateStars();
            StartRewardsUpdate();
        }
        else
        {
            mapbuttonpressed = false;
        }



        // Fades back to transparent over one second and then calls SwapFloorsCompleted by name.
        TweenColor tweenObj = TweenColor.Begin(m_MapTransitionSprite.gameObject, 1.0f, new Color(0.0f, 0.0f, 0.0f, 0.0f));
        tweenObj.eventReceiver = this.gameObject;
        tweenObj.callWhenFinished = "SwapFloorsCompleted";

        yield return null;
    }

    /// <summary>
    /// The previous floor is destroyed only after the fade back has finished. Input is unblocked
    /// again and the dragger is rebound to the new map, after which a press and a release are sent
    /// to it by message.
    /// </summary>
    public void SwapFloorsCompleted()
    {
        CampaignFloorManager.Instance.DestroyPrevious();

        UnityEngine.BoxCollider mapCollider = m_MapTransitionSprite.gameObject.GetComponent<UnityEngine.BoxCollider>();
        if (mapCollider != null)
        {
            mapCollider.enabled = false;
        }
        if (GamepadManager.Instance != null)
        {
            GamepadManager.Instance.EnableGamepad();
        }

        m_mapDragger.target = CampaignFloorManager.Instance.CurrentMap.m_mapContentToMove.transform;
        m_mapDragger.contentRect = CampaignFloorManager.Instance.CurrentMap.m_mapSprite;
        m_mapDragger.panelRegion = CampaignFloorManager.Instance.CurrentMap.GetComponent<UIPanel>();
        m_mapDragger.SendMessage("OnPress", true);
        m_mapDragger.SendMessage("OnPress", false);

    }

    /// <summary>
    /// Only floors 0 and 1 have ambiance events; any other floor number plays nothing, and nothing
    /// plays without an audio controller.
    /// </summary>
    public void PlayFloorAmbiance(int currentFloor)
    {
        if (SingletonMonoBehaviour<AudioController>.Instance != null)
        {
            if (currentFloor == 0)
            {
                m_rulesHandle.FireEvent("play_industrial_ambiance", SingletonMonoBehaviour<AudioController>.Instance.gameObject);
            }
            else if (currentFloor == 1)
            {
                m_rulesHandle.FireEvent("play_ice_ambiance", SingletonMonoBehaviour<AudioController>.Instance.gameObject);
            }

        }

    }

    /// <summary>
    /// A logged-in player goes to the account screen if linked, or to the login screen if not.
    /// Otherwise an error dialog is shown whose OK button pops the top screen.
    /// </summary>
    public void SocialButtonClicked()
    {
        if (GameAccountManager.Instance.IsLoggedIn())
        {
            if (CarnageOnlineManager.Instance.IsLinkedWithWrapper())
            {
                BentoSocialUI.PushScreenIfNotOnTop<AccountScreen>();
            }
            else
            {
                BentoSocialUI.PushScreenIfNotOnTop<SocialWrapperLoginScreen>();
            }
        }
        else
        {
            ScreenManager.Instance.PushScreen<UIDialogScreen>().Setup(LocManager.Instance.GetLocString("connectionError_id"), LocManager.Instance.GetLocString("connectionErrorDescription_id"), new UIDialogScreen.ButtonParams[] {
            new UIDialogScreen.ButtonParams(LocManager.Instance.GetLocString("BS_Ok"), UIDialogScreen.OK_COLOR, () =>
            { ScreenManager.Instance.PopScreen(); })});
        }
    }

    public void CharacterButtonClicked()
    {
        ScreenManager.Instance.PushScreen<PurchaseCharacterScreenContext>();
    }

    public void InventoryButtonClicked()
    {
        ScreenManager.Instance.PushScreen<InventoryScreen>();
    }

    public void FriendsManagementButtonClicked()
    {
        // Pushes the screen under the name "FriendsListScreenStandalone" and initializes the
        // instance it returns.
        ScreenManager.Instance.PushScreen<FriendsListScreen>("FriendsListScreenStandalone").Initialize();
    }

    public void OptionsButtonClicked()
    {
        ScreenManager.Instance.PushScreen<OptionsPopup> ();
    }

    public void DebugOptionsButtonClicked()
    {

    }

    public void PushStore()
    {
        // Opens the store with the tabbed catalogs, starting on tab 0.
        ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(Singleton<TalviNia.Store.IAPManager>.Instance.getTabbedStoreCatalogs(), 0);
    }
    
    /// <summary>
    /// A node is visible only when it is tagged "allCharacters" or with the active character's
    /// name, and its showConditions then evaluate to true with the player object passed as both
    /// arguments. A node tagged "allCharacters" whose conditions fail stays hidden.
    /// </summary>
    public bool IsNodeVisible(Node node)
    {
        if (node.tags.Contains("allCharacters") || node.tags.Contains(CarnageOnlineManager.Instance.Client.ActiveCharacterName))
        {
            return node.showConditions.Evaluate("NodeVisibilityCheck", Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go, Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.go);
        }
        return false;
    }

    public void SelectLockedMission(CampaignManager.MissionDesc missionDesc)
    {
    }

    public void SelectCollectMission(CampaignManager.MissionDesc missionDesc)
    {
    }

    public void AdvanceToNextCampaign()
    {
    }

    public void ReturnToPreviousCampaign()
    {
    }

    public void ReturnToCampaign(GameObject go)
    {

    }
    public void ReturnToMainMenu()
    {

    }
    public void OpenInventory()
    {
      
    }
    public void OpenShop()
    {
    }

    public void GoToPvp()
    {
        // Pushes the PvP navigation screen on top of the hub.
        ScreenManager.Instance.PushScreen<PvPNavigationScreen>();
    }
}
