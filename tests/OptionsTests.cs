using System.IO;
using Server;
using TalviNia;
using UnityEngine;
using Xunit;

/// <summary>
/// The options, as the player reaches them from the landing screen's options button (the menu)
/// and from the in-game options (the settings popup): audio, graphics, language, the other
/// entries, resetting progress and quitting; and key navigation through the menu.
/// </summary>
public class OptionsTests
{
    [Fact]
    public void TheMusicSliderSetsTheMusicVolumeAndTheBackButtonSavesIt()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            OpenOptions(server);
            OptionsScreens.Click("Buttons/AudioButton");
            EngineLoop.Frame();
            ScreenManager.Instance.GetTopScreen().GetComponentInChildren<UISlider>().value = 0.25f;

            Assert.Equal(0.25f, AudioController.GetCategory("Music").Volume);
            Assert.Equal(0.25f, GameManager.Instance.SavedData.settingsData.GetAudioSetting("Music", 1f).volumePercent);
            Assert.False(File.Exists(SavedFile("SettingsData.dat")));
            OptionsScreens.Click("AudioPanel/BackButton");
            Assert.True(File.Exists(SavedFile("SettingsData.dat")));
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void TheSettingsTogglesTurnTheMusicOffAndApplyTheQualityOnClose()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            OpenSettings(server);
            int quality = QualitySettings.GetQualityLevel();
            OptionsScreens.Click("Music/RightButtonToggle");
            OptionsScreens.Click("Quality/RightButtonToggle");

            Assert.Equal(1, PlayerPrefs.GetInt("Music"));
            Assert.Equal("Off", ScreenManager.Instance.GetTopScreen().transform.Find("Music").GetComponent<SettingsItemModule>().currentString.text);
            Assert.Null(AudioController.GetCurrentMusic());
            Assert.Equal(quality, QualitySettings.GetQualityLevel());
            OptionsScreens.Click("Close");
            Assert.NotEqual(quality, QualitySettings.GetQualityLevel());
            Assert.Equal(PlayerPrefs.GetInt("Quality"), QualitySettings.GetQualityLevel());
            Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen().GetComponent<SettingsController>() == null));
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void ChoosingALanguageRelabelsTheMenuAndIsKept()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            OpenOptions(server);
            UIScreen menu = ScreenManager.Instance.GetTopScreen();
            UILabel title = menu.transform.Find("Title").GetComponent<UILabel>();
            UIPopupList list = menu.GetComponentInChildren<UIPopupList>();
            Assert.Equal("Options", title.text);
            Assert.Equal(new[] { "English", "Français", "Italiano", "Deutsch", "Español" }, list.items);

            list.value = "Deutsch";
            Assert.Equal("Optionen", title.text);
            Assert.Equal((int)LanguageCode.DE, PlayerPrefs.GetInt("languageCode"));
            menu.PopMe();
            Object.FindObjectOfType<LandingScreenContext>().OptionsButtonClicked();
            EngineLoop.Frame();
            Assert.Equal("Deutsch", ScreenManager.Instance.GetTopScreen().GetComponentInChildren<UIPopupList>().value);
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void TheMenuShowsThePlayerAndVersionAndOpensItsEntries()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            OpenOptions(server);
            UIScreen menu = ScreenManager.Instance.GetTopScreen();
            Assert.Equal(CarnageOnlineManager.Instance.Client.UserId, menu.transform.Find("PlayerId").GetComponent<UILabel>().text);
            Assert.Equal(DataObjectVersions.MasterLocalClientVersion + " - " + CarnageOnlineManager.Instance.ServerLoginTimeVersion + "_Dev", menu.transform.Find("Version").GetComponent<UILabel>().text);
            string opened = null;
            Application.logMessageReceived += (text, stack, type) => opened = text;

            OptionsScreens.Click("Buttons/MoreGamesButtonClicked");
            Assert.Equal("OpenURL: http://licensing.publisher.example/video-games/", opened);
            OptionsScreens.Click("Buttons/UserFeedbackButtonClicked");
            Assert.IsType<UserFeedbackPopup>(ScreenManager.Instance.GetTopScreen());
            ScreenManager.Instance.PopScreen();
            OptionsScreens.Click("Buttons/ControlsLayoutButtonClicked");
            Assert.IsType<ControlsPopup>(ScreenManager.Instance.GetTopScreen());
            ScreenManager.Instance.PopScreen();
            OptionsScreens.Click("Buttons/ScreenSizeButtonClicked");
            Assert.IsType<ScreenSizePopup>(ScreenManager.Instance.GetTopScreen());
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void ConfirmingTheResetClearsTheSavedProgressAndTheOnboarding()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            OpenSettings(server);
            OnboardingManager.Instance.oneTimeEvents.Add("seenMap");
            GameManager.Instance.SavedData.settingsData.firstSocialPrompted = true;
            GameManager.Instance.SavedData.SaveSettingsData();

            OptionsScreens.Click("ResetProgress");
            EngineLoop.Frame();
            Assert.IsType<GenericPopup>(ScreenManager.Instance.GetTopScreen());
            OptionsScreens.Click("Ok");

            Assert.Empty(Directory.GetFiles(PersistenceManager.Instance.GetPath(), "*.dat"));
            Assert.False(GameManager.Instance.SavedData.settingsData.firstSocialPrompted);
            Assert.Empty(OnboardingManager.Instance.oneTimeEvents);
            Assert.True(StartupScenes.RunUntil(() => !(ScreenManager.Instance.GetTopScreen() is GenericPopup && ScreenManager.Instance.GetTopScreen().name == "ResetProgressPopup")));
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void QuittingFromTheMenuQuitsTheGameAndEndsTheAnalyticsSession()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            OpenOptions(server);
            OptionsScreens.Click("Buttons/QuitGameButtonClicked");
            QuitGameConfirmationPopup confirmation = Assert.IsType<QuitGameConfirmationPopup>(ScreenManager.Instance.GetTopScreen());
            Assert.False(EngineLoop.QuitRequested);

            confirmation.QuitGameButtonClicked();
            EngineLoop.Frame();
            Assert.True(EngineLoop.QuitRequested);
            Assert.Equal("Session Stop", LeanplumSDK.LeanplumFactory.SDK.events[LeanplumSDK.LeanplumFactory.SDK.events.Count - 1].name);
            Assert.True(File.Exists(SavedFile(AnalyticsData.FILENAME)));
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void ArrowKeysMoveTheSelectionThroughTheMenuAndReturnPressesTheSelectedButton()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            OpenOptions(server);
            UIScreen menu = ScreenManager.Instance.GetTopScreen();
            UICamera.selectedObject = menu.transform.Find("Buttons/UserFeedbackButtonClicked").gameObject;

            StartupScenes.Press(KeyCode.DownArrow);
            Assert.Equal("ControlsLayoutButtonClicked", UICamera.selectedObject.name);
            Assert.Equal(UICamera.selectedObject, menu.GetComponent<UIScreenKeyNavigation>().LastSelected);
            StartupScenes.Press(KeyCode.UpArrow);
            StartupScenes.Press(KeyCode.UpArrow);
            Assert.Equal("UserFeedbackButtonClicked", UICamera.selectedObject.name);
            StartupScenes.Press(KeyCode.DownArrow);

            StartupScenes.Press(KeyCode.Return);
            Assert.IsType<ControlsPopup>(ScreenManager.Instance.GetTopScreen());
            Assert.Empty(StartupScenes.Errors);
        }
    }

    /// <summary>
    /// Starts up to the landing screen and presses its options button.
    /// </summary>
    private static void OpenOptions(GameServer server)
    {
        Assert.True(StartupScenes.StartToLanding(server));
        OptionsScreens.Register();
        Object.FindObjectOfType<LandingScreenContext>().OptionsButtonClicked();
        EngineLoop.Frame();
        Assert.IsType<OptionsPopup>(ScreenManager.Instance.GetTopScreen());
    }

    /// <summary>
    /// Starts up to the landing screen and opens the in-game options there, as the level's scene
    /// controller does.
    /// </summary>
    private static void OpenSettings(GameServer server)
    {
        Assert.True(StartupScenes.StartToLanding(server));
        OptionsScreens.Register();
        Singleton<SceneController>.Create().ShowIngameOptions();
        EngineLoop.Frame();
        Assert.IsType<SettingsController>(ScreenManager.Instance.GetTopScreen().GetComponent<SettingsController>());
    }

    private static string SavedFile(string name)
    {
        return Path.Combine(PersistenceManager.Instance.GetPath(), name);
    }
}
