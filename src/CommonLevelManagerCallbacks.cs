using System.Collections;
using Rules;
using UnityEngine;

/// <summary>
/// What a game does at the steps of a level that LevelManager runs: spawning and setting up the
/// players, placing collectables, entering and leaving the game scene, and the level's start,
/// completion and quit. The three level events start with an empty handler; OnLevelStart also
/// runs levelEvent_OnLevelStart, and LevelManager subscribes the completion and quit handlers
/// when it loads the level.
/// </summary>
public abstract class CommonLevelManagerCallbacks
{
    public delegate void LevelEventHandler(Hashtable data);

    public LevelEventHandler OnLevelStart = delegate { };
    public LevelEventHandler OnLevelComplete = delegate { };
    public LevelEventHandler OnLevelQuit = delegate { };

    protected CommonLevelManagerCallbacks()
    {
        OnLevelStart += data => levelEvent_OnLevelStart();
    }

    public abstract GameObject SpawnPlayer(PlayerSpawn playerSpawnData, GameModeManager.PlayerSetting setting);

    public abstract void SetupPlayer(PlayerSpawn spawnData, GameObject playerObject, int playerLevel);

    public virtual void SetupCollectables()
    {
    }

    public virtual void OnEnterGameScene()
    {
    }

    public virtual void OnLeaveGameScene()
    {
    }

    public virtual void levelEvent_OnLevelStart()
    {
    }

    public virtual void levelEvent_OnLevelComplete(Hashtable data)
    {
    }

    public virtual void levelEvent_OnLevelQuit(Hashtable data)
    {
    }

    /// <summary>
    /// An event node of a gameplay stretch was placed on the level's distance line.
    /// </summary>
    public virtual void RegisterEventNodeCallback(CommonSceneNode.EventNodeData eventNodeData, Spline spline)
    {
    }

    /// <summary>
    /// A player entered another stretch of level ("sceneNode" in the data): its music starts.
    /// </summary>
    protected void entityEvent_OnChangeSceneNode(Hashtable data)
    {
        CommonSceneNode sceneNode = data["sceneNode"] as CommonSceneNode;
        if (sceneNode != null && sceneNode.musicTrigger != null)
        {
            Audio.AudioManager.Instance.AddMusicTrigger(sceneNode.musicTrigger);
        }
    }
}
