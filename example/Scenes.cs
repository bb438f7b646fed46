using System.Collections.Generic;
using TalviNia;
using UnityEngine;

/// <summary>
/// The scenes start-up goes through, the campaign screen the Play button leads to, the level a
/// mission is played in and the PvP fight's, built as their scene files would hold them: each has a
/// UI root with its screen manager and camera, and its own objects with the game's components.
/// </summary>
static class Scenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene("0. gameloader", BuildGameLoader);
        EngineLoop.RegisterScene("transition_screen", () => CampaignScene.UIRoot().AddScreen<TransitionScreenContext>("TransitionScreen"));
        EngineLoop.RegisterScene("LandingScreen", BuildLandingScreen);
        CampaignScene.Register();
        LevelScene.Register();
        PvPScene.Register();

        // The prefabs start-up instantiates, as their assets would carry them: the front end's
        // sounds (the landing screen's music, and the sound effects' category with the store's buy
        // sound), and the entity template, whose description adds the rest of an entity's
        // components from its definition; and the prefabs of the front end's options and marketing
        // codes.
        ((GameObject)Resources.Load("Prefabs/AudioController_FE")).AddComponent<AudioController>().AudioCategories =
            new[] { new AudioCategory { Name = "Music", AudioItems = new[] { new AudioItem { Name = "music_landing" } } },
                new AudioCategory { Name = "SFX", AudioItems = new[] { new AudioItem { Name = "sfx_buy" } } } };
        ((GameObject)Resources.Load("ObjectTemplate")).AddComponent<ObjectDescription>();
        DressOptionsPrefabs();
        DressMarketingPrefabs();
        DressLandingPrefabs();
    }

    /// <summary>
    /// The landing screen's popups: the not-purchased popup's quit button, and the exit popup's
    /// exit button (and close button).
    /// </summary>
    private static void DressLandingPrefabs()
    {
        AppNotPurchasedPopup notPurchased = CampaignScene.Asset<AppNotPurchasedPopup>("Prefabs/Screens/AppNotPurchasedPopup");
        CampaignScene.AddButton(notPurchased.transform, "QuitButton", notPurchased.QuitButtonClicked);
        ExitGamePopup exit = CampaignScene.Asset<ExitGamePopup>("Prefabs/Screens/ExitGamePopup");
        CampaignScene.AddButton(exit.transform, "ExitButton", exit.ExitButtonClicked);
        CampaignScene.Close(exit);
    }

    /// <summary>
    /// The first scene: the game manager with the device's graphics settings and its transition
    /// wipe (kept across scenes; the wipe waits inactive for the game data), and the game loader
    /// with its loading screen and the loading bar under the UI root. The wipe and the loading screen are the objects the engine
    /// gave their fields, dressed as the scene has them.
    /// </summary>
    private static void BuildGameLoader()
    {
        GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.gameObject.AddComponent<DeviceQualityManager>();
        GameObject wipe = gameManager.TransitionWipe;
        CampaignScene.Child(wipe, "WipeCamera").AddComponent<Camera>();
        CampaignScene.Child(wipe, "WipeAnimation").AddComponent<Animation>();
        TransitionMonitor monitor = wipe.AddComponent<TransitionMonitor>();
        monitor.m_loadingScreen.SetActive(false);
        monitor.m_lowMemoryWarningMessage.SetActive(false);
        monitor.m_noConnectionWarningMessage.SetActive(false);
        monitor.m_loadingIcon.AddComponent<UISprite>();
        wipe.SetActive(false);

        GameLoader loader = new GameObject("GameLoader").AddComponent<GameLoader>();
        loader.loadingScreen.transform.parent = CampaignScene.UIRoot().transform;
        loader.loadingScreen.gameObject.AddComponent<GameLoadingProgressBar>();
    }

    /// <summary>
    /// The landing screen, whose Play button logs the player in to the game, and whose social
    /// panel (shown with the art) holds the social button; its UI root reports the screens shown
    /// and the end of the session to analytics.
    /// </summary>
    private static void BuildLandingScreen()
    {
        ScreenManager root = CampaignScene.UIRoot();
        root.gameObject.AddComponent<CarnageLeanplum>();
        LandingScreenContext landing = root.AddScreen<LandingScreenContext>("LandingScreen");
        EventDelegate.Set(landing.PlayButton.AddComponent<UIButton>().onClick, landing.LocalLoginCallback);
        CampaignScene.Button(landing.SocialPanel, "SocialButton", landing.SocialButtonClicked);
        // Its options button opens the options menu, its settings button the front end's settings
        // popup; the camera's bloom and the key light's shadows are what the menu's graphics
        // entries switch.
        CampaignScene.Button(landing.gameObject, "OptionsButton", landing.OptionsButtonClicked);
        Message(CampaignScene.Child(landing.gameObject, "SettingsButton"), "OpenOptions", landing.gameObject);
        CampaignScene.CameraAndKeyLight();
    }

    /// <summary>
    /// The options screens. Buttons send their message to the screen (NGUI's button message,
    /// whose wiring survives instantiation); the fields NGUI leaves empty to mean "none" or "this
    /// object" are set so. The options menu holds its buttons in a column that key navigation
    /// moves through, the audio panel with the music and sound effects volume sliders, the
    /// graphics panel with its entries and quality slider, the language list, the title, and the player id and
    /// version labels. The settings popup holds the music, sound effects and quality choices and
    /// the reset button; the reset confirmation carries the reset helper its buttons report to.
    /// The menu, the screens it opens and the quit confirmation each have a close button, and the
    /// quit confirmation its quit button.
    /// </summary>
    private static void DressOptionsPrefabs()
    {
        OptionsPopup menu = CampaignScene.Asset<OptionsPopup>("Prefabs/Screens/OptionsPopup");
        UIScreenKeyNavigation keyNavigation = menu.gameObject.AddComponent<UIScreenKeyNavigation>();
        Transform buttons = CampaignScene.AddPart<Transform>(menu.transform, "Buttons");
        string[] entries =
        {
            "UserFeedbackButtonClicked", "ControlsLayoutButtonClicked", "ScreenSizeButtonClicked",
            "MoreGamesButtonClicked", "PrivacyPolicyButtonClicked", "QuitGameButtonClicked",
        };
        for (int i = 0; i < entries.Length; i++)
        {
            UIKeyNavigation navigation = CampaignScene.AddPart<UIKeyNavigation>(buttons, entries[i]);
            navigation.transform.localPosition = new Vector3(0f, -40f * i, 0f);
            foreach (string direction in new[] { "onUp", "onDown", "onLeft", "onRight" })
            {
                CampaignScene.SetField(navigation, direction, null);
            }
            Message(navigation.gameObject, entries[i], menu.gameObject);
            if (i == 0)
            {
                CampaignScene.SetField(keyNavigation, "selectOnPush", navigation);
            }
        }

        Transform audioPanel = Panel(menu.transform, buttons, "Audio");
        foreach (string category in new[] { "Music", "SFX" })
        {
            CampaignScene.AddPart<AudioCategoryVolumeSlider>(audioPanel, category + "Slider").audioCategories.Add(category);
        }
        Transform graphicsPanel = Panel(menu.transform, buttons, "Graphics");
        foreach (GraphicsOptionsButton.OptionsType type in new[] { GraphicsOptionsButton.OptionsType.AA, GraphicsOptionsButton.OptionsType.ShaderLOD,
            GraphicsOptionsButton.OptionsType.VFXEnable, GraphicsOptionsButton.OptionsType.PostProcessing, GraphicsOptionsButton.OptionsType.Shadows })
        {
            CampaignScene.AddPart<GraphicsOptionsButton>(graphicsPanel, type.ToString()).optionsType = type;
        }
        CampaignScene.AddPart<GraphicsOptionsSlider>(graphicsPanel, "QualitySlider").GetComponent<UISlider>().numberOfSteps = QualitySettings.names.Length;

        UIPopupList list = CampaignScene.AddPart<UIPopupList>(menu.transform, "Language");
        CampaignScene.SetField(list, "eventReceiver", list.gameObject);
        CampaignScene.SetField(list.gameObject.AddComponent<LanguageManager>(), "PopupList", list);
        Label<LocaliseLabelNGUIHelpers>(menu.transform, "Title", "parentLabel").locID = "popup_options_title";
        Label<OptionsPopupPlayerIdLabel>(menu.transform, "PlayerId", "m_playerIdValue");
        Label<OptionsPopupVersionLabel>(menu.transform, "Version", "m_versionLabel");

        Popup settings = CampaignScene.Asset<Popup>("Prefabs/Screens/SettingsPopup");
        settings.gameObject.AddComponent<SettingsController>();
        foreach (string id in new[] { "Music", "SFX", "Quality" })
        {
            SettingsItemModule item = CampaignScene.AddPart<SettingsItemModule>(settings.transform, id);
            item.ID = id;
            item.LocIDs = id == "Quality" ? new[] { "option_fastest", "option_beautiful" } : new[] { "option_on", "option_off" };
            foreach (string toggle in new[] { "LeftButtonToggle", "RightButtonToggle" })
            {
                Message(CampaignScene.AddPart<Transform>(item.transform, toggle).gameObject, toggle, item.gameObject);
            }
        }
        Message(CampaignScene.AddPart<Transform>(settings.transform, "ResetProgress").gameObject, "ResetProgress", settings.gameObject);

        Popup confirmation = CampaignScene.Asset<GenericPopup>("Prefabs/Screens/ResetProgressPopup");
        confirmation.gameObject.AddComponent<ResetProgressHelper>();
        Message(confirmation.Ok.gameObject, "ResetConfirmed", confirmation.gameObject);
        Message(confirmation.Cancel.gameObject, "ResetAborted", confirmation.gameObject);

        QuitGameConfirmationPopup quit = CampaignScene.Asset<QuitGameConfirmationPopup>("Prefabs/Screens/QuitGameConfirmationPopup");
        Message(CampaignScene.AddPart<Transform>(quit.transform, "QuitGameButton").gameObject, "QuitGameButtonClicked", quit.gameObject);
        foreach (UIScreen screen in new UIScreen[] { menu, CampaignScene.Asset<UserFeedbackPopup>("Prefabs/Screens/UserFeedbackPopup"),
            CampaignScene.Asset<ControlsPopup>("Prefabs/Screens/ControlsPopup"), CampaignScene.Asset<ScreenSizePopup>("Prefabs/Screens/ScreenSizePopup"), quit })
        {
            Message(CampaignScene.AddPart<Transform>(screen.transform, "CloseButton").gameObject, "PopMe", screen.gameObject);
        }
    }

    /// <summary>
    /// A panel of the options menu, shown in place of its buttons by its button there and hidden
    /// again by its back button.
    /// </summary>
    private static Transform Panel(Transform menu, Transform buttons, string name)
    {
        Transform panel = CampaignScene.AddPart<Transform>(menu, name + "Panel");
        panel.gameObject.SetActive(false);
        Toggle(CampaignScene.AddPart<OptionsToggleButton>(buttons, name + "Button"), panel.gameObject, buttons.gameObject, true);
        Toggle(CampaignScene.AddPart<OptionsToggleButton>(panel, "BackButton"), panel.gameObject, buttons.gameObject, false);
        return panel;
    }

    private static void Toggle(OptionsToggleButton toggle, GameObject panel, GameObject hidden, bool show)
    {
        CampaignScene.SetField(toggle, "optionsMenu", panel);
        toggle.showOptionMenu = show;
        toggle.hideUIList = new List<GameObject> { hidden };
    }

    private static T Label<T>(Transform parent, string name, string labelField) where T : Component
    {
        T helper = CampaignScene.AddPart<T>(parent, name);
        CampaignScene.SetField(helper, labelField, helper.gameObject.AddComponent<UILabel>());
        return helper;
    }

    private static void Message(GameObject button, string functionName, GameObject target)
    {
        UIButtonMessage message = button.AddComponent<UIButtonMessage>();
        CampaignScene.SetField(message, "target", target);
        message.functionName = functionName;
    }

    /// <summary>
    /// The inventory screen's marketing rewards (its campaign screen field left empty there),
    /// whose redeem button asks for a code, the code inputs' submit buttons, and the inputs' and
    /// the problem popup's close buttons.
    /// </summary>
    private static void DressMarketingPrefabs()
    {
        Transform inventory = ((GameObject)Resources.Load("Prefabs/Screens/InventoryScreen")).transform;
        MarketingRewards rewards = CampaignScene.AddPart<MarketingRewards>(inventory, "MarketingRewards");
        CampaignScene.SetField(rewards, "campaignScreenContext", null);
        CampaignScene.SetField(rewards, "rarityColors", ((GameObject)Resources.Load("Prefabs/RarityFrameColors")).GetComponent<RarityFrameColors>());
        CampaignScene.AddPart<UIButton>(inventory, "RedeemButton").onClick.Add(new EventDelegate(rewards, "PopupInput"));
        foreach (RedeemInputPopup input in new[] { CampaignScene.Asset<RedeemInputPopup>("Prefabs/Screens/RedeemInputPopup"),
            CampaignScene.Asset<RedeemInputDropdownPopup>("Prefabs/Screens/RedeemInputDropdownPopup") })
        {
            CampaignScene.AddButton(input.transform, "SubmitButton", input.SubmitButtonClicked);
            CampaignScene.Close(input);
        }
        CampaignScene.Close(CampaignScene.Asset<MarketingProblemPopup>("Prefabs/Screens/MarketingProblemPopup"));
    }

    private static T AddScreen<T>(this ScreenManager screenManager, string name) where T : UIScreen
    {
        return CampaignScene.Child(screenManager.gameObject, name).AddComponent<T>();
    }
}
