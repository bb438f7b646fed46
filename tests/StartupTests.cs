using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Rules;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// Start-up as the program runs it: the first scene's game loader runs both loading phases against
/// the backend stand-in, and the game goes on to the landing screen.
/// </summary>
public class StartupTests
{
    [Fact]
    public void StartUpLogsInLoadsTheDataAndTheBundlesAndReachesTheLandingScreen()
    {
        List<string> errors = new List<string>();
        using (GameServer server = new GameServer(0).Start())
        {
            LoadGameLoader(server);
            Application.logMessageReceived += (text, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception)
                {
                    errors.Add(text);
                }
            };

            Assert.True(RunUntil(() => Application.loadedLevelName == "LandingScreen" && !TransitionManager.Instance.IsTransitioning));
        }
        Assert.Empty(errors);
        Assert.True(GameLoader.Ready);
        Assert.True(CarnageOnlineManager.Instance.IsLoggedIn());
        Assert.True(GameManager.Instance.SavedData.LucyCarnageStartInitialized);
        Assert.NotNull(GameTuningData.Get());
        Assert.Equal("ultraMarine", GameManager.Instance.SessionData.InventoryPlayerObject.go.GetComponent<ObjectDescription>().ObjectDefinitionReference.name);
        Assert.Contains("PrefabBundle01", Singleton<CarnageAssetBundleManager>.Instance.GetBundleNamesByType(BundleInfo.Type.PREFAB));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LandingScreenContext>());
    }

    [Fact]
    public void ARefusedLoginShowsTheRetryDialogWhoseButtonLogsInAfresh()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            LoadGameLoader(server);
            PlayerPrefs.SetString("GameAccountManager.UserId", "12345");
            PlayerPrefs.SetString(GameAccountManager.ACCOUNT_SECRET_KEY, "a secret the server never saw");

            Assert.True(RunUntil(() => ScreenManager.Instance.GetTopScreen() is UIDialogScreen));
            Assert.False(Singleton<CarnageLoginFlow>.Instance.Ready());
            Assert.False(PlayerPrefs.HasKey(GameAccountManager.ACCOUNT_SECRET_KEY));

            UIButton retry = ScreenManager.Instance.GetTopScreen().GetComponentInChildren<UIButton>();
            UICamera.Notify(retry.gameObject, "OnClick", null);
            Assert.True(RunUntil(() => Singleton<CarnageLoginFlow>.Instance.Ready()));
            Assert.False(ScreenManager.Instance.GetTopScreen() is UIDialogScreen);
            Assert.NotEqual("12345", CarnageOnlineManager.Instance.LoginUserId);
        }
    }

    /// <summary>
    /// Points the settings at the server and a data folder of the test's own, builds the scenes
    /// start-up goes through and loads the first.
    /// </summary>
    internal static void LoadGameLoader(GameServer server)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
        Environment.SetEnvironmentVariable("GAME_CDN_URL", server.CdnUrl);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "startup-tests-" + Guid.NewGuid().ToString("N")));
        EngineLoop.Reset();
        GameLoader.Ready = false;
        StartupScenes.Register();
        Application.LoadLevel("0. gameloader");
    }

    /// <summary>
    /// Runs frames until the condition holds, giving the web calls (answered on other threads)
    /// time between frames; false if it doesn't within 30 seconds.
    /// </summary>
    internal static bool RunUntil(Func<bool> condition)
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
}
