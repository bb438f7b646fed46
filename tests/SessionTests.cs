/*
 * Runs the game as a whole through StartupScenes against a local GameServer. It checks the
 * analytics SDK object's recorded events and current state, and what a second start from the same
 * data folder restores. Each test disposes its server through using and ends by asserting that
 * StartupScenes collected no errors.
 */
using System;
using System.IO;
using System.Linq;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// What outlives a screen: the analytics session through the front end and the level, and the
/// local progress saved on one run and loaded on the next.
/// </summary>
public class SessionTests
{
    [Fact]
    public void AnalyticsTrackTheSessionStartAndEachScreenShown()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            Assert.True(StartupScenes.StartToLanding(server));
            LeanplumSDK.LeanplumSDKObject sdk = LeanplumSDK.LeanplumFactory.SDK;
            Assert.Contains(sdk.events, e => e.name == "Session Start");
            string landingTop = ScreenManager.Instance.GetTopScreen().name;
            // The analytics state follows the name of the top screen, so pushing options and
            // closing it moves the state there and back.
            Assert.Equal(landingTop, sdk.state);

            StartupScenes.Click(UnityEngine.Object.FindObjectOfType<LandingScreenContext>(), "OptionsButton");
            Assert.Equal("OptionsPopup", sdk.state);
            StartupScenes.Click(ScreenManager.Instance.GetTopScreen(), "CloseButton");
            Assert.Equal(landingTop, sdk.state);
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void TheCampaignAndTheLevelReportTheirScreensAndQuittingThereEndsTheSession()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            // The 0 passed is the same kind of count the other tests give
            // ReturningPlayerAtCampaign; here the player is simply brought to the campaign screen.
            CampaignTests.ReturningPlayerAtCampaign(server, 0);
            Assert.Equal(ScreenManager.Instance.GetTopScreen().name, LeanplumSDK.LeanplumFactory.SDK.state);
            UICamera.Notify(UnityEngine.Object.FindObjectOfType<CampaignNodeButton>().gameObject, "OnClick", null);
            StartupScenes.Click(Assert.IsType<MissionDetailsPopup>(ScreenManager.Instance.GetTopScreen()), "m_startButton");
            MissionTests.InLevel();
            Assert.Equal(ScreenManager.Instance.GetTopScreen().name, LeanplumSDK.LeanplumFactory.SDK.state);

            // Quitting takes effect on the next frame. After it, the last event must be the
            // session stop, and the analytics file must exist under the persistence path.
            Application.Quit();
            EngineLoop.Frame();
            Assert.Equal("Session Stop", LeanplumSDK.LeanplumFactory.SDK.events[LeanplumSDK.LeanplumFactory.SDK.events.Count - 1].name);
            Assert.True(File.Exists(Path.Combine(TalviNia.PersistenceManager.Instance.GetPath(), AnalyticsData.FILENAME)));
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void TheNextRunLogsTheSamePlayerInAndLoadsWhatTheLastOneSaved()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            // A new, unique folder, so the second start reads only what the first one wrote.
            string dataDir = Path.Combine(Path.GetTempPath(), "session-tests-" + Guid.NewGuid().ToString("N"));
            Assert.True(StartupScenes.StartToLanding(server, dataDir));
            string userId = CarnageOnlineManager.Instance.Client.UserId;
            GameManager.Instance.SavedData.settingsData.SetAudioSetting("Music", 0.5f);
            GameManager.Instance.SavedData.settingsData.firstSocialPrompted = true;
            GameManager.Instance.SavedData.SaveSettingsData();
            // The settings are saved explicitly, but this one-time event is only added in memory;
            // the quit below is what has to carry it to the next run.
            OnboardingManager.Instance.oneTimeEvents.Add("seenMap");
            // The run ends by the not-purchased popup's quit button.
            StartupScenes.Click(UnityEngine.Object.FindObjectOfType<AppNotPurchasedPopup>(), "QuitButton");
            EngineLoop.Frame();

            // Starting again with the same folder must log the same user back in, set the Music
            // category's volume to the saved 0.5, and restore the flag and the event.
            Assert.True(StartupScenes.StartToLanding(server, dataDir));
            Assert.Equal(userId, CarnageOnlineManager.Instance.Client.UserId);
            Assert.Equal(0.5f, AudioController.GetCategory("Music").Volume);
            Assert.True(GameManager.Instance.SavedData.settingsData.firstSocialPrompted);
            Assert.Contains("seenMap", OnboardingManager.Instance.oneTimeEvents);
            Assert.Empty(StartupScenes.Errors);
        }
    }
}
