/*
 * Runs a level's start-up as a per-frame state machine, then handles pausing, game speed and a few
 * in-level menu actions. Initialize disables input, gets or adds a RulesHandle, finds the HUD and
 * hooks level completion. Update then waits in turn for the level manager, HUD, player setup and
 * transition wipe, applying a scene status along the way, before input returns. Pausing is a
 * toggle that caches the game speed and later restores it. The app-pause handler opens the pause
 * screen only once start-up is ready and the player's statuses show active play.
 */
using System.Collections;
using System.Collections.Generic;
using Rules;
using TalviNia;
using UnityEngine;

public class SceneController : Singleton<SceneController>
{
    /// <summary>
    /// This game object deals with overall notification of things like 
    /// transition into whether you lose or not.
    /// </summary> 
    public enum InitializationState
    {
        Wait,
        Initialized,
        WaitingForLevelManager,
        WaitingForHUD,
        WaitingForSceneController,
        WaitingForPlayerSetup,
        WaitingForTransitionWipe,
        EnablingInput,
        Ready
    }
    /// <summary>
    /// The state stays Wait until Initialize is called, so Update does nothing before then.
    /// </summary>
    private InitializationState m_initializationState = InitializationState.Wait;

    private RulesHandle m_rulesHandle;
    private PlayerHUD m_playerHud;
    private bool m_pauseScreenUp;

    /// <summary>
    /// This flag is set from outside; start-up waits on it before enabling input.
    /// </summary>
    public bool transitionComplete = false;
    public RulesHandle RulesHandle { get { return m_rulesHandle; } }
    public bool PauseScreenUp { get { return m_pauseScreenUp; } }

    private bool m_adjustingGameSpeed;
    /// <summary>
    /// Holds the game speed saved when pausing, which is restored on unpause.
    /// </summary>
    private float m_cachedGameSpeed;
    
    private bool m_autoPauseEnabled = true;
    public bool AutoPauseEnabled { get { return m_autoPauseEnabled; } set { m_autoPauseEnabled = value; } }

    public void Initialize()
    {
        // game logic paused while things get initialized.
        Singleton<EasyTouchInputReceiver>.Instance.DisableInput();
        transitionComplete = false;
        m_initializationState = InitializationState.Initialized;
        m_rulesHandle = GetComponent<RulesHandle>();
        if (m_rulesHandle == null)
        {
            m_rulesHandle = gameObject.AddComponent<RulesHandle>();
        }

        // The HUD found here is polled in WaitingForHUD and used by ToggleQuality.
        m_playerHud = FindObjectOfType(typeof(PlayerHUD)) as PlayerHUD;

        LevelManager.Instance.GetCallbacks<LevelManagerCallbacks>().OnLevelComplete += OnLevelCompleteEvent;
    }
    
    void Update()
    {
   
        InitializationUpdate();
    }

    void InitializationUpdate()
    {
        switch (m_initializationState)
        {
            case InitializationState.Initialized:
                m_initializationState = InitializationState.WaitingForLevelManager;
                // This first toggle freezes game speed and sets m_pauseScreenUp while start-up
                // runs, which also blocks the app-pause handler. The toggle in EnablingInput
                // undoes it.
                PauseGameInternal();
                break;
            case InitializationState.WaitingForLevelManager:
                if (LevelManager.Exists && !LevelManager.Instance.SettingUpLevel)
                {
                    m_initializationState = InitializationState.WaitingForHUD;
                }
                break;
            case InitializationState.WaitingForHUD:
                if (m_playerHud.IsReady)
                {
                    m_initializationState = InitializationState.WaitingForSceneController;
                }
                break;
            case InitializationState.WaitingForSceneController:
                {
                    // This step runs once: it adds the scene status with this object as source and
                    // target, fires hud_active with the main player, and moves on without waiting.
                    Rules.Status sceneStatus = RulesManager.Instance().GetByName<Rules.Status>("sceneControllerStatus");
                    m_rulesHandle.RulesMixin.AddStatus(sceneStatus, gameObject, gameObject);
                    m_rulesHandle.FireEvent("hud_active", LevelManager.Instance.MainPlayer.go, LevelManager.Instance.MainPlayer.go);
                    m_initializationState = InitializationState.WaitingForPlayerSetup;
                    break;
                }
            case InitializationState.WaitingForPlayerSetup:
                if (LevelManager.Instance.MainPlayer != null && LevelManager.Instance.MainPlayer.characterManager.SetupComplete)
                {
                    m_initializationState = InitializationState.WaitingForTransitionWipe;
                }
                break;
            case InitializationState.WaitingForTransitionWipe:
                if (transitionComplete)
                {
                    m_initializationState = InitializationState.EnablingInput;
                }
                break;
            case InitializationState.EnablingInput:
                Singleton<EasyTouchInputReceiver>.Instance.EnableInput();
                // Since m_pauseScreenUp is still set from the Initialized step, this toggle
                // unpauses and restores the speed cached then.
                PauseGameInternal();
                m_initializationState = InitializationState.Ready;
                break;
            case InitializationState.Ready:
                break;
        }
    }
   
    public void OpenStartGates()
    {
    }

    public void AdjustGameSpeed(float to, float time = 0.2f)
    {
        // With a positive time, iTween animates from the current speed to the target and calls
        // UpdateAdjustGameSpeed on each step; otherwise the speed is set at once. For example,
        // AdjustGameSpeed(0.5f) eases 1 to 0.5 over 0.2 seconds.
        if (time > 0)
        {
            Hashtable args = new Hashtable();
            args.Add("from", GameManager.Instance.GameSpeed);
            args.Add("to", to);
            args.Add("time", time);
            args.Add("onupdatetarget", gameObject);
            args.Add("onupdate", "UpdateAdjustGameSpeed");
            iTween.ValueTo(SceneController.Instance.gameObject , args);
            m_adjustingGameSpeed = true;
        }
        else
        {
            GameManager.Instance.GameSpeed = to;
            m_adjustingGameSpeed = false;            
        }
    }

    public void UpdateAdjustGameSpeed(float val)
    {
        // Clearing this flag (by pausing, level completion or an instant set) stops a running
        // tween from writing the speed, without cancelling the tween itself.
        if (m_adjustingGameSpeed)
        {
            GameManager.Instance.GameSpeed = val;
        }
    }

    void OnLevelCompleteEvent(Hashtable data)
    {
        // Level completion forces normal speed and stops any running speed tween from applying.
        GameManager.Instance.GameSpeed = 1;
        m_adjustingGameSpeed = false;
    }
   
    void OnApplicationPause(bool pause)
    {
        if (!AutoPauseEnabled)
        {
            return;
        }

        // Acts only when start-up is ready, no pause screen is up, the app is pausing rather than
        // resuming, and a level exists.
        if (m_initializationState == InitializationState.Ready && !m_pauseScreenUp && 
            pause && LevelManager.Exists)
        {
            GameObject player = LevelManager.Instance.MainPlayer.go;
            if (player != null)
            {
                RulesHandle rulesHandler = player.GetComponent<RulesHandle>();
                if (rulesHandler != null)
                {
                    List<Rules.StatusInstance> foundTagStatuses = new List<Rules.StatusInstance>();
                    bool hasGamePrep = rulesHandler.RulesMixin.HasStatusWithTag("gamePrep", ref foundTagStatuses);
                    bool hasCountdown = rulesHandler.RulesMixin.HasStatusWithTag("countdown", ref foundTagStatuses);
                    bool hasActive = rulesHandler.RulesMixin.HasStatusWithTag("active", ref foundTagStatuses);

                    // Pauses only during active play: either no game-prep status, or game prep
                    // together with a countdown. Active with game prep but no countdown does
                    // nothing.
                    if (hasActive && 
                        ((!hasGamePrep) || (hasGamePrep && hasCountdown)))
                    {
                        if (GameplayScreenContext.Instance != null)
                        {
                            GameplayScreenContext.Instance.PauseGame();
                        }

                        GameObject pauseButton = GameObject.Find("Pause Button");
                        if (pauseButton != null)
                        {
                            ButtonSetWindowsVisibility buttonSet = pauseButton.GetComponent<ButtonSetWindowsVisibility>();
                            if (buttonSet != null)
                            {
                                buttonSet.ButtonPress(this.gameObject);
                                // Once set, further app pauses are ignored until an unpause toggle
                                // clears the flag.
                                m_pauseScreenUp = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Switches between the quality levels named "Beautiful" and "Fastest", and updates a HUD label
    /// and the camera far clip plane (100 for Fastest, 400 for Beautiful). Any other current level
    /// is logged and falls back to Beautiful, leaving the label and clip plane unchanged.
    /// </summary>
    public void ToggleQuality()
    {
        int quality = QualitySettings.GetQualityLevel();

        string newQuality = "Beautiful";
        if (QualitySettings.names[quality].Equals("Beautiful"))
        {
            newQuality = "Fastest";
            m_playerHud.GetElement("Label_temp_quality").GetComponent<UILabel>().text = "SQ";
            LevelManager.Instance.GameplayCamera.camera.farClipPlane = 100;
        }
        else if(QualitySettings.names[quality].Equals("Fastest"))
        {
            newQuality = "Beautiful";
            m_playerHud.GetElement("Label_temp_quality").GetComponent<UILabel>().text = "HQ";
            LevelManager.Instance.GameplayCamera.camera.farClipPlane = 400;
        }
        else
        {
            GARLETORDebug.LogError("Why is quality setting not 0 or 5");
        }
        
        // The index is found by name; if no level has that name, the quality stays as it was.
        for (int i = 0; i < QualitySettings.names.Length; ++i)
        {
            if (QualitySettings.names[i] == newQuality)
            {
                QualitySettings.SetQualityLevel(i);
                break;
            }
        }
    }

    public void ShowIngameOptions()
    { 
        Rules.PopupDesc desc = Rules.RulesManager.Instance().GetByName<Rules.PopupDesc>("inGameOptions");
        desc.Execute();
    }

    /// <summary>
    /// This toggles on m_pauseScreenUp instead of taking a direction, so calls must alternate. The
    /// camera policy is used only when pausing.
    /// </summary>
    private void PauseGameInternal(Rules.CameraPolicy pauseCam = null)
    {
        if (m_pauseScreenUp)
        {
            Audio.AudioManager.Instance.UnPauseMusic();

            // Restores the speed cached when pausing, then zeroes the cache.
            GameManager.Instance.GameSpeed = m_cachedGameSpeed;
            m_cachedGameSpeed = 0;
            m_adjustingGameSpeed = false;

            //NOTE: This is a set piece work around until its fixed for 1.2
            //-= [set piece falling timing issues] =-
            AnimationController anim = LevelManager.Instance.MainPlayer.go.GetComponentInChildren<AnimationController>();
            if (anim != null)
            {
                anim.ForceInput("Falling", false);
            }

            UIScreen controlsScreen = ScreenManager.Instance.GetTopScreen();
            if (controlsScreen.name.Equals("Controls_KeyboardMouse") || 
                controlsScreen.name.Equals("Controls_Controller"))
            {
                GARLETORDebug.LogError("SceneController.PauseGameInternal() - User nearly hooped themselves with a forever paused game. If we are going to have layers of screens we will need to re-design and refactor how we pause our game");
                // Lets be safe and close the controls if their open, even though i think this if statement will never run.
                ScreenManager.Instance.PopScreen();
            }
            m_pauseScreenUp = false;
        }
        else
        {
            Audio.AudioManager.Instance.PauseMusic();

            // The current speed is cached before freezing so that unpausing can restore it;
            // pausing at 0.5 returns to 0.5.
            m_cachedGameSpeed = GameManager.Instance.GameSpeed;
            GameManager.Instance.GameSpeed = 0;
            m_pauseScreenUp = true;
            m_adjustingGameSpeed = false;
            if (pauseCam != null)
            {
                // A failure while switching the camera is logged, and the pause still stands.
                try
                {
                    LevelManager.Instance.GameplayCamera.SwitchToCameraPolicy(pauseCam, LevelManager.Instance.MainPlayer.go, true);
                }
                catch (System.Exception e)
                {
                    GARLETORDebug.LogError(e);
                }
            }
        }
    }

    public void PauseGame(Rules.CameraPolicy pauseCam = null)
    {
        // Public calls are ignored until start-up reaches Ready; because this toggles, calling it
        // while paused unpauses.
        if (m_initializationState == InitializationState.Ready)
        {
            PauseGameInternal(pauseCam);
        }
    }

    public void QuitLevel()
    {
        // This toggles, so it pauses or unpauses depending on the current state; speed is then
        // forced to 1 before the scene changes either way.
        PauseGame();

        GameManager.Instance.GameSpeed = 1;
        m_adjustingGameSpeed = false;
        GameManager.Instance.TransitionScene("campaign_screen", false);
    }

    public void CloseGameplayPopup()
    {
        ScreenManager.Instance.PopScreen();        
    }

    public void CloseGameplayPopup(string popupName)
    {
        ScreenManager.Instance.PopScreen(popupName); 
    }
}
