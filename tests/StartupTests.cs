/*
 * Drives the program's start-up from its first scene through StartupScenes against a locally
 * started GameServer, then checks the singletons and scene objects that start-up leaves behind.
 * Each test starts its own server in a using block. The server is disposed before most assertions
 * run, so those assertions read only state the loader had already set.
 */
using System.Globalization;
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
        using (GameServer server = new GameServer(0).Start())
        {
            Assert.True(StartupScenes.StartToLanding(server));
        }
        // Reaching the landing screen is not enough on its own: the error list collected during
        // start-up must also be empty.
        Assert.Empty(StartupScenes.Errors);
        Assert.True(GameLoader.Ready);
        Assert.True(CarnageOnlineManager.Instance.IsLoggedIn());
        Assert.True(GameManager.Instance.SavedData.LucyCarnageStartInitialized);
        Assert.NotNull(GameTuningData.Get());
        // This goes one level deeper than checking that the player object exists: its
        // ObjectDescription must point at the ultraMarine definition.
        Assert.Equal("ultraMarine", GameManager.Instance.SessionData.InventoryPlayerObject.go.GetComponent<ObjectDescription>().ObjectDefinitionReference.name);
        Assert.Contains("PrefabBundle01", Singleton<CarnageAssetBundleManager>.Instance.GetBundleNamesByType(BundleInfo.Type.PREFAB));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LandingScreenContext>());
    }

    [Fact]
    public void OnADeviceThatWritesDecimalsWithACommaTheDataReadsAsWritten()
    {
        // The current culture is saved so the finally block can restore it, because otherwise the
        // de-DE setting would carry over into later tests.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so 0.2 appears as 0,2, and any text parsed with the
        // current culture would be misread.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using (GameServer server = new GameServer(0).Start())
            {
                Assert.True(StartupScenes.StartToLanding(server));
            }
            // This reads as exactly 0.2f only if the tuning data is parsed without depending on
            // the current culture.
            Assert.Equal(0.2f, GameTuningData.Get().secondaryChargeDelay);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ARefusedLoginShowsTheRetryDialogWhoseButtonLogsInAfresh()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            StartupScenes.LoadGameLoader(server);
            // A stored user id paired with a secret the server never issued makes the login fail.
            PlayerPrefs.SetString("GameAccountManager.UserId", "12345");
            PlayerPrefs.SetString(GameAccountManager.ACCOUNT_SECRET_KEY, "a secret the server never saw");

            Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen() is UIDialogScreen));
            Assert.False(Singleton<CarnageLoginFlow>.Instance.Ready());
            // After the refusal the stored secret has been removed, so the retry cannot send the
            // same secret again.
            Assert.False(PlayerPrefs.HasKey(GameAccountManager.ACCOUNT_SECRET_KEY));

            UIButton retry = ScreenManager.Instance.GetTopScreen().GetComponentInChildren<UIButton>();
            // The click is sent through UICamera.Notify as the same OnClick message that a real
            // tap sends to the button.
            UICamera.Notify(retry.gameObject, "OnClick", null);
            Assert.True(StartupScenes.RunUntil(() => Singleton<CarnageLoginFlow>.Instance.Ready()));
            Assert.False(ScreenManager.Instance.GetTopScreen() is UIDialogScreen);
            // The fresh login must produce a user id other than the one that was stored.
            Assert.NotEqual("12345", CarnageOnlineManager.Instance.LoginUserId);
        }
    }
}
