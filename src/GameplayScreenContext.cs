using UnityEngine;

/// <summary>
/// The HUD screen of a campaign level, pushed once the level has loaded. It pauses the game (pause
/// button, Escape, the controller's menu button, a lost controller) with the pause menu, and
/// answers that menu: resume, restart the mission, or quit the level (reported as a drop) back to
/// the campaign. The last one pushed is the one reached through Instance.
/// </summary>
public class GameplayScreenContext : ScreenContext
{
    private static GameplayScreenContext _instance = null;
    public static GameplayScreenContext Instance
    {
        get { return _instance; }
    }

    public override void Awake()
    {
        base.Awake();
        _instance = this;
    }

    public override void Start()
    {
        EventBus.Instance.SetListener<OnResumeLevelClick>(PauseGame);
        EventBus.Instance.SetListener<OnRestartLevelClick>(RestartLevel);
        EventBus.Instance.SetListener<OnQuitLevelClick>(QuitLevel);
        EventBus.Instance.SetListener<OnControllerButtonPress>(HandleControllerEvent);
        base.Start();
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
        if (EventBus.Exists)
        {
            EventBus.Instance.RemoveListener<OnResumeLevelClick>(PauseGame);
            EventBus.Instance.RemoveListener<OnRestartLevelClick>(RestartLevel);
            EventBus.Instance.RemoveListener<OnQuitLevelClick>(QuitLevel);
            EventBus.Instance.RemoveListener<OnControllerButtonPress>(HandleControllerEvent);
        }
    }

    void Update()
    {
        if (SceneController.Instance.PauseScreenUp)
        {
            return;
        }
        UIGamepadNavigation gamepadNavigation = ScreenManager.Instance.MainUICamera.GetComponent<UIGamepadNavigation>();
        // A lost controller pauses the game on a device that needs one.
        if (GamepadManager.Instance.PadCount() == 0 && gamepadNavigation != null && gamepadNavigation.DeviceRequiresGamepad)
        {
            PauseGame();
        }
        else if (Input.GetKeyDown(KeyCode.Escape) && IsOnTop)
        {
            PauseGame();
        }
    }

    /// <summary>
    /// Toggles the pause; the pause menu is pushed unless this answers the menu's resume.
    /// </summary>
    public void PauseGame(object sender = null, OnResumeLevelClick args = null)
    {
        if (SceneController.Exists)
        {
            SceneController.Instance.PauseGame();
        }
        if (args == null || !args.Resuming)
        {
            ScreenManager.Instance.PushScreen<PauseMenuPopup>();
        }
    }

    /// <summary>
    /// Unpauses and starts the same mission again, as the retry of the level end does.
    /// </summary>
    public void RestartLevel(object sender = null, OnRestartLevelClick args = null)
    {
        if (SceneController.Exists && SceneController.Instance.PauseScreenUp)
        {
            SceneController.Instance.PauseGame();
        }
        Singleton<GameModeManager>.Instance.StartGameSession(null);
    }

    public void QuitLevel(object sender = null, OnQuitLevelClick args = null)
    {
        try
        {
            CarnageLeanplum.LevelPlayed("Quit", "FIND GAME MODE TAGS", 0, false);
        }
        catch (System.Exception e)
        {
            GARLETORDebug.LogError("GameplayScreenContext - Analytics Error in Quit Level : " + e);
        }

        LevelManager.Instance.QuitLevel();
        SceneController.Instance.QuitLevel();
    }

    private void HandleControllerEvent(object sender, OnControllerButtonPress args)
    {
        if (args.PressedButton == ControllerButtons.LeftSpecial)
        {
            PauseGame();
        }
    }
}
