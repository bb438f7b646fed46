using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Server;
using UnityEngine;

/// <summary>
/// Starts the game up for the tests, through the scenes and prefabs the example builds
/// (Scenes.Register), and runs frames.
/// </summary>
public static class StartupScenes
{
    /// <summary>
    /// The errors and exceptions logged since the game loader was loaded.
    /// </summary>
    public static readonly List<string> Errors = new List<string>();

    /// <summary>
    /// Points the settings at the server and a data folder (a new one of the test's own unless
    /// given: a restart passes the folder of the run before), builds the scenes start-up goes
    /// through and loads the first.
    /// </summary>
    public static void LoadGameLoader(GameServer server, string dataDir = null)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
        Environment.SetEnvironmentVariable("GAME_CDN_URL", server.CdnUrl);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir ?? Path.Combine(Path.GetTempPath(), "startup-tests-" + Guid.NewGuid().ToString("N")));
        EngineLoop.Reset();
        Errors.Clear();
        Application.logMessageReceived += (text, stack, type) =>
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                Errors.Add(text + "\n" + stack);
            }
        };
        // What a new process starts without: the rules' callbacks (a rules test may have left a
        // rules manager of its own), the rewards of a mission played before and the star rewards
        // collected before.
        GameLoader.Ready = false;
        RulesSystemCallbacks._instance = null;
        InventoryScreen.missionRewards.Clear();
        StarRewards.rewardResults.Clear();
        Scenes.Register();
        Application.LoadLevel("0. gameloader");
    }

    /// <summary>
    /// Starts the game up to its landing screen; false if it doesn't get there.
    /// </summary>
    public static bool StartToLanding(GameServer server, string dataDir = null)
    {
        LoadGameLoader(server, dataDir);
        return RunUntil(() => Application.loadedLevelName == "LandingScreen" && !TransitionManager.Instance.IsTransitioning);
    }

    /// <summary>
    /// Runs frames until the condition holds, giving the web calls (answered on other threads)
    /// time between frames; false if it doesn't within 30 seconds.
    /// </summary>
    public static bool RunUntil(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (watch.Elapsed < TimeSpan.FromSeconds(30))
        {
            EngineLoop.Frame();
            if (condition())
            {
                return true;
            }
            System.Threading.Thread.Sleep(1);
        }
        return false;
    }

    /// <summary>
    /// Clicks the object, as a finger does.
    /// </summary>
    public static void Click(GameObject button)
    {
        UICamera.Notify(button, "OnClick", null);
    }

    /// <summary>
    /// Clicks the active object of that name below the screen (or other object).
    /// </summary>
    public static void Click(Component screen, string name)
    {
        Click(screen.GetComponentsInChildren<Transform>().Single(x => x.name == name).gameObject);
    }

    /// <summary>
    /// Holds the key through a frame and lets it go in the next.
    /// </summary>
    public static void Press(KeyCode key)
    {
        EngineLoop.HoldKey(key);
        EngineLoop.Frame();
        EngineLoop.Frame();
    }
}
