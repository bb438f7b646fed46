/*
 * Runs the in-match PvP HUD screen: Start binds each health bar to a player's combat data and
 * subscribes to pause, resume, quit, match-end and button-toggle events on the EventBus. Update
 * switches the UI camera to 2D input once, then watches for a lost gamepad or the Escape key to
 * open the pause menu. PauseGame and ToggleButton work as a pair, because each toggle flips the
 * tagged buttons. OnPop puts the camera back into 3D event mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GARLETOR;
using TalviNia;
using Rules;
using UI;

public class PvPGameplayScreenContext : ScreenContext
{

	//internal
	private static PvPGameplayScreenContext _instance = null;
	/// <summary>
	/// Set in Awake, so it stays null until this component has awoken.
	/// </summary>
	public static PvPGameplayScreenContext Instance
	{
		get { 
			return _instance; 
		}
	}

	//inspector
	public UIButton QuitButton;
	public List<PlayerHUDHealthBar> listOfHealthBar;


	//private
	private bool m_FirstUpdate = true;

	public override void OnPop ()
	{
		ScreenManager.Instance.MainUICamera.eventType = UICamera.EventType.UI_3D;

		base.OnPop ();
	}
	
	void Awake()
	{
		_instance = this;
	}

    void Start()
    {
		// Init HealthBar
		for (int i = 0; i < listOfHealthBar.Count; ++i)
		{
			// Bar i shows player i, so LevelManager must list at least as many players as there
			// are bars.
			CombatData combatData = LevelManager.Instance.Players[i].combatData;
			listOfHealthBar[i].SetPlayerCombatData(combatData);
		}

		EventBus.Instance.SetListener<OnResumeLevelClick>(PauseGame);
		EventBus.Instance.SetListener<OnControllerButtonPress>(HandleControllerEvent);
		EventBus.Instance.SetListener<OnQuitLevelClick>(QuitLevel);

		EventBus.Instance.SetListener<OnPvPMatchEnd>(EndPvPMatch);

		EventBus.Instance.SetListener<OnToggleButtonRequested>(ToggleButton);

		base.Start();
    }
    
    void Update()
    {
        // Runs on the first frame only, after Start, and sets the UI camera and touch picking to
        // the screen layer.
        if (m_FirstUpdate)
        {
            ScreenManager.Instance.MainUICamera.eventType = UICamera.EventType.UI_2D;
            EasyTouch.instance.easyTouchCamera = ScreenManager.Instance.MainUICamera.GetComponent<Camera>();
            EasyTouch.instance.pickableLayers = LayerMaskExtensions.Create(new string[] { "ScreenManager" });
            m_FirstUpdate = false;
        }

		UIGamepadNavigation gamepadNavigation = ScreenManager.Instance.MainUICamera.gameObject.GetComponent<UIGamepadNavigation>();
		// Pauses when no pad is connected but the device needs one; the PauseScreenUp check limits
		// this to when the pause screen is not already showing.
		if (GamepadManager.Instance.PadCount() == 0 &&
		    gamepadNavigation.DeviceRequiresGamepad &&
		    !SceneController.Instance.PauseScreenUp)
		{
			// controller was disconnected.  Pause game.
			PauseGame();
		}

        // Escape pauses only when this is the sole screen on the stack, so it does nothing while a
        // popup is open.
        if (Input.GetKeyDown(KeyCode.Escape) && ScreenManager.Instance.ScreenCount() == 1 &&
		    !SceneController.Instance.PauseScreenUp)
		{
			PauseGame();
		}
    }

    public void PauseGame(object sender = null, OnResumeLevelClick args = null)
    {
        if (SceneController.Exists)
            SceneController.Instance.PauseGame();

        // A resume click arrives with Resuming set, so no new menu is pushed. A plain pause (null
        // args) pushes the pause menu with restart disabled.
        if (args == null || !args.Resuming)
        {
	        PauseMenuPopup pauseMenu = ScreenManager.Instance.PushScreen<PauseMenuPopup>();
			pauseMenu.DisableRestart();
        }

        // Flips the tagged buttons on every call: a pause hides them and the matching resume call
        // shows them again.
        ToggleButton();
    }

    private void HandleControllerEvent(object sender, OnControllerButtonPress args)
    {
        if (args.PressedButton == ControllerButtons.LeftSpecial)
        {
            PauseGame();
        }
    }

	public void EndPvPMatch(object sender, OnPvPMatchEnd args)
	{
		// SceneController.PauseGame is called here only while the pause screen is up, before the
		// scene moves to the campaign screen.
		if (SceneController.Exists && SceneController.Instance.PauseScreenUp)
			SceneController.Instance.PauseGame();

		GameManager.Instance.TransitionScene("campaign_screen", false);
	}

	public void QuitLevel(object sender = null, OnQuitLevelClick args = null)
    {
        try
        {
            // An analytics error is logged and swallowed, so the level still quits.
            CarnageLeanplum.LevelPlayed("Quit", "FIND GAME MODE TAGS", 0, false);
        }
        catch (System.Exception e)
        {
            GARLETORDebug.LogError("GameplayScreenContext - Analytics Error in Quit Level : " + e);
        }

        LevelManager.Instance.QuitLevel();
    }

    private void ToggleButton(object sender = null, OnToggleButtonRequested args = null)
    {
        List<GameObject> buttonObjects = ObjectTag.GetObjectsForTag(GameConst.ObjectTag.BUTTON);
        for (int i = 0; i < buttonObjects.Count; ++i)
        {
            // The new state is the inverse of activeInHierarchy, so a button hidden only by an
            // inactive parent gets set active.
            buttonObjects[i].SetActive(!buttonObjects[i].activeInHierarchy);
        }
    }
}
