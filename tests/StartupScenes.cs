using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Server;
using UnityEngine;

/// <summary>
/// The scenes start-up goes through, for the tests: the game loader's scene (the game manager with
/// its wipe, the loader with its loading screen), the transition screen and the landing screen
/// (its Play button, and its UI root reporting to analytics), each under a UI root with its
/// screen manager; the campaign screen and the level, as the example builds them; and the prefabs start-up
/// instantiates. Also starts the game up, and runs frames.
/// </summary>
public static class StartupScenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene("0. gameloader", () =>
        {
            GameObject wipe = new GameObject("GameManager").AddComponent<GameManager>().TransitionWipe;
            AddChild<Camera>(wipe);
            AddChild<Animation>(wipe);
            wipe.AddComponent<TransitionMonitor>().m_loadingIcon.AddComponent<UISprite>();
            wipe.SetActive(false);
            new GameObject("GameLoader").AddComponent<GameLoader>().loadingScreen.transform.parent = UIRoot().transform;
        });
        EngineLoop.RegisterScene("transition_screen", () => AddChild<TransitionScreenContext>(UIRoot()));
        EngineLoop.RegisterScene("LandingScreen", () =>
        {
            GameObject root = UIRoot();
            root.AddComponent<CarnageLeanplum>();
            LandingScreenContext landing = AddChild<LandingScreenContext>(root);
            EventDelegate.Set(landing.PlayButton.AddComponent<UIButton>().onClick, landing.LocalLoginCallback);
        });
        ((GameObject)Resources.Load("Prefabs/AudioController_FE")).AddComponent<AudioController>().AudioCategories =
            new[] { new AudioCategory { Name = "Music", AudioItems = new[] { new AudioItem { Name = "music_landing" } } } };
        ((GameObject)Resources.Load("ObjectTemplate")).AddComponent<ObjectDescription>();
        CampaignScene.Register();
        LevelScene.Register();
    }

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
        // rules manager of its own) and the rewards of a mission played before.
        GameLoader.Ready = false;
        RulesSystemCallbacks._instance = null;
        InventoryScreen.missionRewards.Clear();
        Register();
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

    private static GameObject UIRoot()
    {
        ScreenManager screenManager = new GameObject("UI Root").AddComponent<ScreenManager>();
        screenManager.MainUICamera.gameObject.AddComponent<Camera>();
        return screenManager.gameObject;
    }

    private static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject child = new GameObject(typeof(T).Name);
        child.transform.parent = parent.transform;
        return child.AddComponent<T>();
    }
}
