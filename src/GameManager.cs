using System;
using System.Collections;
using System.Collections.Generic;
using GameConst;
using Rules;
using TalviNia.Cross;
using UnityEngine;

/// <summary>
/// The persistent game object: it holds the session and saved data, the debug switches and the
/// reward cache, changes scenes through TransitionManager (remembering the way back), sets the
/// game speed, scales values by level with the progression graph, and keeps interfaces other
/// systems register by name.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    public SessionData SessionData = new SessionData();
    public SavedData SavedData = new SavedData();
    public DebugSettings m_debug = new DebugSettings();
    public RewardCache rewardCache = new RewardCache();

    /// <summary>
    /// The screen wipe shown while scenes change; it carries the TransitionMonitor.
    /// </summary>
    public GameObject TransitionWipe;

    /// <summary>
    /// The scene left by the latest transition ("" before the first).
    /// </summary>
    public string lastSceneName = string.Empty;

    /// <summary>
    /// Raised when the player's saved data is cleared, so that systems holding their own saved
    /// state reset it.
    /// </summary>
    public event Action ClearSavedData;

    private string m_nextSceneName;
    private Stack<string> m_sceneHistory = new Stack<string>();
    private Dictionary<string, object> m_interfaces = new Dictionary<string, object>();

    public DebugSettings Debug
    {
        get { return m_debug; }
    }

    /// <summary>
    /// Scales game time: 0 pauses play, 1 is normal speed.
    /// </summary>
    public float GameSpeed
    {
        get { return Time.timeScale; }
        set { Time.timeScale = value; }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public string CurrentScreen()
    {
        return Application.loadedLevelName;
    }

    /// <summary>
    /// The scene being changed to, or the current one when no change has been asked for.
    /// </summary>
    public string GetNextSceneName()
    {
        return m_nextSceneName ?? Application.loadedLevelName;
    }

    /// <summary>
    /// Changes to the scene; ignored while another change is under way. The change is heavy (it
    /// goes through the transition screen and reloads assets) when forceHeavy is set, when the
    /// scene left or entered is a heavy one, or when a scene heavy into itself is entered again.
    /// </summary>
    public void TransitionScene(string sceneName, bool forceHeavy)
    {
        if (Transition(sceneName, forceHeavy))
        {
            m_sceneHistory.Push(lastSceneName);
        }
    }

    public void TransitionToPreviousScene()
    {
        if (m_sceneHistory.Count > 0 && Transition(m_sceneHistory.Peek(), false))
        {
            m_sceneHistory.Pop();
        }
    }

    private bool Transition(string sceneName, bool forceHeavy)
    {
        TransitionManager transitionManager = Singleton<TransitionManager>.Instance;
        if (transitionManager.IsTransitioning)
        {
            return false;
        }

        string currentSceneName = GetNextSceneName();
        bool heavy = forceHeavy
            || SceneNames.HEAVY_SCENES.Contains(currentSceneName)
            || SceneNames.HEAVY_SCENES.Contains(sceneName)
            || (sceneName == currentSceneName && SceneNames.HEAVY_INTO_SELF_SCENES.Contains(sceneName));
        lastSceneName = currentSceneName;
        m_nextSceneName = sceneName;
        transitionManager.Transition(currentSceneName, sceneName, heavy);
        return true;
    }

    /// <summary>
    /// Sets the game speed for duration seconds of real time, then, once the game is not paused,
    /// sets it to postSpeed (a pause in between keeps the slow speed to give back on resuming).
    /// </summary>
    public void ExecuteGameSpeedEvent(float speed, float duration, float postSpeed = 1f)
    {
        GameSpeed = speed;
        StartCoroutine(RestoreGameSpeed(duration, postSpeed));
    }

    private IEnumerator RestoreGameSpeed(float duration, float postSpeed)
    {
        float end = Time.realtimeSinceStartup + duration;
        while (Time.realtimeSinceStartup < end || GameSpeed == 0)
        {
            yield return null;
        }
        GameSpeed = postSpeed;
    }

    /// <summary>
    /// The value scaled for the level by the game data's progression graph; unchanged when the
    /// data has no such graph.
    /// </summary>
    public float ProgressionScale(float value, int level, GameObject target = null)
    {
        Graph graph = RulesManager.Instance().GetByName<Graph>(Globals.progressionGraphName, false);
        if (graph == null)
        {
            return value;
        }
        return value * graph.Evaluate(level, target);
    }

    /// <summary>
    /// Takes in rewards the server has granted: reports each to analytics under the source, and
    /// has the player bar show the new balances.
    /// </summary>
    public void UpdateClientRewards(IEnumerable<Reward> rewards, string source)
    {
        if (rewards == null)
        {
            return;
        }
        foreach (Reward reward in rewards)
        {
            NamedResource resource = reward.GetNamedResource();
            CarnageLeanplum.RewardEvent(reward, reward.type.ToString(), resource != null ? resource.name : string.Empty, source);
        }
        Singleton<EventBus>.Instance.Send(new RefreshPlayerBarEventArgs() { AnimateChange = true });
    }

    public void UpdateClientRewards(Reward reward, string source)
    {
        UpdateClientRewards(new Reward[] { reward }, source);
    }

    /// <summary>
    /// Writes the saved data that has changed.
    /// </summary>
    public void Save()
    {
        SavedData.SaveCampaignData();
        SavedData.SaveSettingsData();
        SavedData.SaveFireteamLocalData();
        SavedData.StoredTransactionData.AttemptSave();
    }

    /// <summary>
    /// Raises ClearSavedData: the player's saved data has been cleared.
    /// </summary>
    public void SavedDataCleared()
    {
        if (ClearSavedData != null)
        {
            ClearSavedData();
        }
    }

    public void RegisterInterface(string name, object implementation)
    {
        m_interfaces[name] = implementation;
    }

    public object FindInterface(string name)
    {
        object implementation;
        m_interfaces.TryGetValue(name, out implementation);
        return implementation;
    }
}
