/*
 * Opens the options menu or the settings popup from the landing screen of a freshly started
 * client. It drives them by sending OnClick to named children of the top screen, then checks
 * audio, quality, graphics, language, reset and quit against engine state, PlayerPrefs and the
 * saved files. OpenOptions or OpenSettings starts the client and must run first in each test.
 * Click acts on whatever screen is on top at that moment, so a popup has to be closed before its
 * parent's children can be clicked again.
 */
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
    public void TheSlidersSetTheMusicAndSoundEffectsVolumesAndTheBackButtonSavesThem()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            OpenOptions(server);
            Click("Buttons/AudioButton");
            // One frame lets the audio panel come up before its sliders are looked up.
            EngineLoop.Frame();
            // The first slider under the screen is the music one, as the asserts below bear out;
            // the effects slider is found by path.
            ScreenManager.Instance.GetTopScreen().GetComponentInChildren<UISlider>().value = 0.25f;
            ScreenManager.Instance.GetTopScreen().transform.Find("AudioPanel/SFXSlider").GetComponent<UISlider>().value = 0.5f;

            Assert.Equal(0.25f, AudioController.GetCategory("Music").Volume);
            Assert.Equal(0.25f, GameManager.Instance.SavedData.settingsData.GetAudioSetting("Music", 1f).volumePercent);
            Assert.Equal(0.5f, AudioController.GetCategory("SFX").Volume);
            Assert.Equal(0.5f, GameManager.Instance.SavedData.settingsData.GetAudioSetting("SFX", 1f).volumePercent);
            // The sliders change the volumes and the in-memory settings at once, but the settings
            // file is written only when Back is pressed.
            Assert.False(File.Exists(SavedFile("SettingsData.dat")));
            Click("AudioPanel/BackButton");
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
            // Kept so the test can show that the quality toggle stores a new level without
            // applying it until Close.
            int quality = QualitySettings.GetQualityLevel();
            Click("Music/RightButtonToggle");
            Click("Quality/RightButtonToggle");

            // One toggle turns the music off, which is stored as 1 while the label reads Off.
            Assert.Equal(1, PlayerPrefs.GetInt("Music"));
            Assert.Equal("Off", ScreenManager.Instance.GetTopScreen().transform.Find("Music").GetComponent<SettingsItemModule>().currentString.text);
            Assert.Equal(QualitySettings.names[PlayerPrefs.GetInt("Quality")], ScreenManager.Instance.GetTopScreen().transform.Find("Quality").GetComponent<SettingsItemModule>().currentString.text);
            Assert.Null(AudioController.GetCurrentMusic());
            Assert.Equal(quality, QualitySettings.GetQualityLevel());
            // Closing applies the stored quality level, so the engine level now differs from the
            // one read before and matches PlayerPrefs.
            Click("Close");
            Assert.NotEqual(quality, QualitySettings.GetQualityLevel());
            Assert.Equal(PlayerPrefs.GetInt("Quality"), QualitySettings.GetQualityLevel());
            // The popup leaves over later frames, so the test waits until no SettingsController is
            // on top.
            Assert.True(StartupScenes.RunUntil(() => ScreenManager.Instance.GetTopScreen().GetComponent<SettingsController>() == null));
            Assert.Empty(StartupScenes.Errors);
        }
    }

    [Fact]
    public void TheGraphicsEntriesSwitchTheCamerasBloomAndTheKeyLightsShadows()
    {
        using (GameServer server = new GameServer(0).Start())
        {
            OpenOptions(server);
            Click("Buttons/GraphicsButton");
            EngineLoop.Frame();
            Transform panel = ScreenManager.Instance.GetTopScreen().transform.Find("GraphicsPanel");
            // Read before the toggle: if shadows were on, the key light ends with none; if they
            // were off, it ends with hard shadows.
            bool shadows = TalviNia.DeviceQualityManager.Instance.ShadowsEnabled();

            Click("GraphicsPanel/PostProcessing");
            Click("GraphicsPanel/Shadows");
            Assert.False(Camera.main.GetComponent<GARLETORMobileBloom>().enabled);
            Assert.Equal("Bloom: False", panel.Find("PostProcessing").GetComponent<GraphicsOptionsButton>().buttonLabel.text);
            Assert.Equal(!shadows, TalviNia.DeviceQualityManager.Instance.ShadowsEnabled());
            Assert.Equal(shadows ? LightShadows.None : LightShadows.Hard, GameObject.Find("Key").GetComponent<Light>().shadows);

            // The quality slider names the level it is dragged to, and applies it on the release.
            GraphicsOptionsSlider quality = panel.GetComponentInChildren<GraphicsOptionsSlider>();
            quality.GetComponent<UISlider>().value = 0f;
            Assert.Equal("Fastest", quality.qualityLabel.text);
            // Dragging alone only relabels; this assert requires the start-up level to be above 0,
            // so the later check that it is 0 shows that the release applied it.
            Assert.NotEqual(0, QualitySettings.GetQualityLevel());
            EngineLoop.HoldMouseButton(0);
            EngineLoop.Frame();
            EngineLoop.Frame();
            Assert.Equal(0, QualitySettings.GetQualityLevel());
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
            // The list order is checked as well as its entries.
            Assert.Equal(new[] { "English", "Français", "Italiano", "Deutsch", "Español" }, list.items);

            list.value = "Deutsch";
            Assert.Equal("Optionen", title.text);
            // The choice is stored at once as the integer value of LanguageCode.
            Assert.Equal((int)LanguageCode.DE, PlayerPrefs.GetInt("languageCode"));
            Click("CloseButton");
            PressOnLanding("OptionsButton");
            // Reopening the menu after closing it shows the kept language selected.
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
            // The label joins the local client version and the server login version with " - " and
            // appends "_Dev"; for example, 5 and 12 give "5 - 12_Dev".
            Assert.Equal(DataObjectVersions.MasterLocalClientVersion + " - " + CarnageOnlineManager.Instance.ServerLoginTimeVersion + "_Dev", menu.transform.Find("Version").GetComponent<UILabel>().text);
            string opened = null;
            // The handler keeps only the last logged message, which is how the more-games button's
            // URL request is read back.
            Application.logMessageReceived += (text, stack, type) => opened = text;

            Click("Buttons/MoreGamesButtonClicked");
            Assert.Equal("OpenURL: http://licensing.publisher.example/video-games/", opened);
            Click("Buttons/UserFeedbackButtonClicked");
            Assert.IsType<UserFeedbackPopup>(ScreenManager.Instance.GetTopScreen());
            // Each popup is closed so the next Click, which acts on the top screen, reaches the
            // menu again.
            Click("CloseButton");
            Click("Buttons/ControlsLayoutButtonClicked");
            Assert.IsType<ControlsPopup>(ScreenManager.Instance.GetTopScreen());
            Click("CloseButton");
            Click("Buttons/ScreenSizeButtonClicked");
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
            // Seeds a one-time onboarding event and a settings flag and saves them, so the reset
            // has both in-memory state and files to clear.
            OnboardingManager.Instance.oneTimeEvents.Add("seenMap");
            GameManager.Instance.SavedData.settingsData.firstSocialPrompted = true;
            GameManager.Instance.SavedData.SaveSettingsData();

            Click("ResetProgress");
            // The confirmation popup appears only after a frame; the reset itself happens on Ok.
            EngineLoop.Frame();
            Assert.IsType<GenericPopup>(ScreenManager.Instance.GetTopScreen());
            Click("Ok");

            // No .dat file may remain in the persistence folder after confirming.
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
            Click("Buttons/QuitGameButtonClicked");
            Assert.IsType<QuitGameConfirmationPopup>(ScreenManager.Instance.GetTopScreen());
            // Opening the confirmation alone must not request the quit.
            Assert.False(EngineLoop.QuitRequested);

            Click("QuitGameButton");
            // The quit request is seen only after a frame has run.
            EngineLoop.Frame();
            Assert.True(EngineLoop.QuitRequested);
            // The last event the analytics SDK recorded must be the session stop, and the
            // analytics file must have been written on the way out.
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
            // Setting the selection directly gives the key navigation a known starting button.
            UICamera.selectedObject = menu.transform.Find("Buttons/UserFeedbackButtonClicked").gameObject;

            StartupScenes.Press(KeyCode.DownArrow);
            Assert.Equal("ControlsLayoutButtonClicked", UICamera.selectedObject.name);
            // The screen's key navigation remembers the button last moved to.
            Assert.Equal(UICamera.selectedObject, menu.GetComponent<UIScreenKeyNavigation>().LastSelected);
            StartupScenes.Press(KeyCode.UpArrow);
            // Two presses up from ControlsLayout still end on UserFeedback; the press down after
            // them returns to ControlsLayout, which Return then opens.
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
        // Asserted so that a failed start-up stops the test before the button is looked up.
        Assert.True(StartupScenes.StartToLanding(server));
        PressOnLanding("OptionsButton");
        Assert.IsType<OptionsPopup>(ScreenManager.Instance.GetTopScreen());
    }

    /// <summary>
    /// Starts up to the landing screen and presses its settings button, which opens the front
    /// end's settings popup.
    /// </summary>
    private static void OpenSettings(GameServer server)
    {
        Assert.True(StartupScenes.StartToLanding(server));
        PressOnLanding("SettingsButton");
        Assert.IsType<SettingsController>(ScreenManager.Instance.GetTopScreen().GetComponent<SettingsController>());
    }

    /// <summary>
    /// Finds the button under the landing screen rather than the top screen and sends it OnClick as
    /// a click would. It then runs one frame, so whatever the button opens is on top when the
    /// caller checks.
    /// </summary>
    private static void PressOnLanding(string button)
    {
        UICamera.Notify(Object.FindObjectOfType<LandingScreenContext>().transform.Find(button).gameObject, "OnClick", null);
        EngineLoop.Frame();
    }

    /// <summary>
    /// Clicks the child at that path of the top screen.
    /// </summary>
    private static void Click(string path)
    {
        // Unlike PressOnLanding, this runs no frame; callers add EngineLoop.Frame where what they
        // check needs one.
        UICamera.Notify(ScreenManager.Instance.GetTopScreen().transform.Find(path).gameObject, "OnClick", null);
    }

    private static string SavedFile(string name)
    {
        // Joins a file name to the persistence folder that the saved files are written to.
        return Path.Combine(PersistenceManager.Instance.GetPath(), name);
    }
}
