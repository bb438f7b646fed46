/*
 * A screen that builds a level. Pushing it creates and initializes the level singletons and
 * registers it for scene transitions; the transition manager then calls back to load assets,
 * report completion and unload. Asset loading runs as a coroutine spread over several frames. It
 * takes every LevelObject through preload, environment load, character spawn and main-player-ready
 * in that order, then pushes the gameplay screen and marks the returned operation as done.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Loads and unloads standard level
/// </summary>
public class LevelLoader : UIScreen, TransitionListener
{
    public override void OnPush()
    {
        // EntityObjectManager and LevelManager exist before the level is set, and GameModeManager
        // picks the level only after LevelManager has been initialized as "HOST".
        Singleton<EntityObjectManager>.Create();
        Singleton<EntityObjectManager>.Instance.Initialize();
        Singleton<LevelManager>.Create();
        Singleton<LevelManager>.Instance.Initialize(new LevelManagerCallbacks(), "HOST");
        Singleton<LevelManager>.Instance.CurrentLevel = Singleton<GameModeManager>.Instance.GetMissionLevel();        
        Singleton<LevelManager>.Instance.SetEliteEnemies();
        Singleton<MatchEventRecorder>.Create();
        Singleton<MatchEventRecorder>.Instance.Initialize();
        Singleton<SceneController>.Create();
        Singleton<Scores>.Create();
        Singleton<Scores>.Instance.Initialize();
        Singleton<LevelQAStats>.Create();
        Singleton<LevelQAStats>.Instance.Initialize();

        // Registration is what routes the OnUnloadScene, OnLoadSceneAssets and
        // OnLoadingSceneComplete callbacks to this screen.
        Singleton<TransitionManager>.Instance.Register(this);

        base.OnPush();
    }
    
    public TransitionManager.AsyncLoadOp OnUnloadScene(TransitionManager.TransitionParams transition)
    {
        // LevelManager gets its unload callback before it is destroyed; SceneController and
        // EntityObjectManager are not destroyed here.
        Singleton<LevelManager>.Instance.OnUnloadScene(transition);
        Singleton<LevelManager>.Destroy();
        Singleton<MatchEventRecorder>.Destroy();
        Singleton<Scores>.Destroy();
        Singleton<LevelQAStats>.Destroy();
        return TransitionManager.AsyncLoadOp.NoOpAndForget;
    }

    public TransitionManager.AsyncLoadOp OnLoadSceneAssets(TransitionManager.TransitionParams transition)
    {
        TransitionManager.AsyncLoadOp return_op = new TransitionManager.AsyncLoadOp();
        // The returned op is set to done only at the end of LoadSceneAssets, and the coroutine
        // runs on this screen's MonoBehaviour.
        this.StartCoroutine(LoadSceneAssets(return_op));
        return return_op;
    }
  
    public TransitionManager.AsyncLoadOp OnLoadingSceneComplete(TransitionManager.TransitionParams transition)
    {
        Singleton<SceneController>.Instance.transitionComplete = true;
        return TransitionManager.AsyncLoadOp.NoOp;
    }
        
    private System.Collections.IEnumerator LoadSceneAssets(TransitionManager.AsyncLoadOp op)
    {                
        Log("LevelManager PreloadLevelAssets...");
        Singleton<LevelManager>.Instance.PreloadLevelAssets();
		
        Log("Playing music...");
        Singleton<LevelManager>.Instance.PlayLevelMusic();

        // Each bare yield gives control back for one frame, spreading the load steps across
        // frames.
        yield return null;

        // Preload our screens, including our content screen
        Utilities.LoadHelper.Preload("UIDialogScreen", "Prefabs/Screens/");
        Utilities.LoadHelper.Preload("GenericPopup", "Prefabs/Screens/");
        Utilities.LoadHelper.Preload("LevelStartPopup", "Prefabs/Screens/");
        Utilities.LoadHelper.Preload("LevelEndPopup", "Prefabs/Screens/");
        Utilities.LoadHelper.Preload("YouAreDeadPopup", "Prefabs/Screens/");
        Utilities.LoadHelper.Preload("GenericPopupScrollingText", "Prefabs/Screens/");
        Utilities.LoadHelper.Preload("PauseMenuPopup", "Prefabs/Screens/");

        Utilities.LoadHelper.Preload("Controls_Controller", "Prefabs/Screens/");
        Utilities.LoadHelper.Preload("Controls_KeyboardMouse", "Prefabs/Screens/");

        // Fulfill the preload phase ...
        List<LevelObject> levelObjects = Enumerable.ToList(FindObjectsOfType<LevelObject>());

        Log("Preload " + levelObjects.Count + " objects.");
        foreach (LevelObject lo in levelObjects)
        {
            lo.Preload();
        }

        for (int i = 0, iC = Singleton<GameManager>.Instance.SessionData.currentChallengeGameplay.Count; i < iC; ++i)
        {
            Utilities.LoadHelper.Preload(Singleton<GameManager>.Instance.SessionData.currentChallengeGameplay[i]);
        }

        yield return null;
        
        Log("LevelManager LoadSceneAssets");
        Singleton<LevelManager>.Instance.LoadLevelAssets();


        yield return null;

        Log("LoadEnvironment " + levelObjects.Count + " objects.");
        
        // Level environment loads
        TransitionManager.AsyncLoadOp loadEnvironmentOp = null;
        // Searched again after LoadLevelAssets, so the environment pass sees every LevelObject
        // present now, not only those found at preload.
        levelObjects = Enumerable.ToList(FindObjectsOfType<LevelObject>());

        List<LevelObject> levelEnvironmentChildren = new List<LevelObject>();

		foreach (LevelObject lo in levelObjects)
		{
			// Environments load one at a time: the loop waits for each op to finish before
			// starting the next, and each call may append children to the shared list.
			loadEnvironmentOp = lo.LoadEnvironment(levelEnvironmentChildren);

			while (!loadEnvironmentOp.isDone)
			{
                yield return null;
			}
		}

        Singleton<LevelManager>.Instance.PostEnvironmentLoad(levelEnvironmentChildren);

        // Appending the children lets the spawn and main-player passes below reach them as well,
        // although this method never preloaded or environment-loaded them.
        levelObjects.AddRange(levelEnvironmentChildren);

        yield return null;

        // Spawn players
        Log("LevelManager SpawnPlayers");
        Singleton<LevelManager>.Instance.SpawnPlayers();

        yield return null;

        Log("SpawnCharacters " + levelObjects.Count + " objects.");
        foreach (LevelObject lo in levelObjects)
        {
            lo.SpawnCharacters();
        }

        // We are going to have to wait a frame for player spawning complete
        yield return null;

        Log("MainPlayerReady " + levelObjects.Count + " objects.");
        // Runs a frame after spawning, with the main player accessor that LevelManager holds at
        // this point.
        ComponentAccessor accessor = Singleton<LevelManager>.Instance.MainPlayer;
        foreach (LevelObject lo in levelObjects)
        {
            lo.MainPlayerReady(accessor);
        }

        yield return null;
        
        Log("LevelManager done SettingUpLevel");
        // Cleared before the gameplay screen is pushed and before SceneController is initialized.
        Singleton<LevelManager>.Instance.SettingUpLevel = false;
        
        // set up the GameplayScreenContents (a PvP fight has its own)
        Log("PushScreen GameplayScreenContext");
        // A "pvp" game mode tag selects the PvP context screen; every other mode gets the standard
        // one.
        if (Singleton<GameModeManager>.Instance.ContainGameModeTag("pvp"))
            ScreenManager.Instance.PushScreen<PvPGameplayScreenContext>();
        else
            ScreenManager.Instance.PushScreen<GameplayScreenContext>();

        Log("SceneController Initialize");
        Singleton<SceneController>.Instance.Initialize();

        // Complete any post load functionality
        Singleton<LevelManager>.Instance.FinalizeLoad();
        
        // Marks the op returned by OnLoadSceneAssets as done.
        op.isDone = true;
    }

    /// <summary>
    /// The body is empty, so every Log call in this class discards its message.
    /// </summary>
    private void Log(string message)
    {
    }
}
