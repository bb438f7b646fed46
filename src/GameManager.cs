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
public partial class GameManager : Singleton<GameManager>
{
    public DebugSettings m_debug = new DebugSettings();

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
    private float m_gameSpeed = 1f;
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
        get { return m_gameSpeed; }
        set
        {
            m_gameSpeed = value;
            Time.timeScale = value;
        }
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
    /// Sets the game speed for duration seconds of real time, then sets it to postSpeed.
    /// </summary>
    public void ExecuteGameSpeedEvent(float speed, float duration, float postSpeed = 1f)
    {
        GameSpeed = speed;
        StartCoroutine(RestoreGameSpeed(duration, postSpeed));
    }

    private IEnumerator RestoreGameSpeed(float duration, float postSpeed)
    {
        float end = Time.realtimeSinceStartup + duration;
        while (Time.realtimeSinceStartup < end)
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
