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
        // sounds (the landing screen's music), and the entity template, whose description adds
        // the rest of an entity's components from its definition.
        AudioItem landingMusic = new AudioItem { Name = "music_landing" };
        ((GameObject)Resources.Load("Prefabs/AudioController_FE")).AddComponent<AudioController>().AudioCategories =
            new[] { new AudioCategory { Name = "Music", AudioItems = new[] { landingMusic } } };
        ((GameObject)Resources.Load("ObjectTemplate")).AddComponent<ObjectDescription>();
    }

    /// <summary>
    /// The first scene: the game manager with its transition wipe (kept across scenes; the wipe
    /// waits inactive for the game data), and the game loader with its loading screen and the
    /// loading bar under the UI root. The wipe and the loading screen are the objects the engine
    /// gave their fields, dressed as the scene has them.
    /// </summary>
    private static void BuildGameLoader()
    {
        GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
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
    /// The landing screen, whose Play button logs the player in to the game; its UI root reports
    /// the screens shown and the end of the session to analytics.
    /// </summary>
    private static void BuildLandingScreen()
    {
        ScreenManager root = CampaignScene.UIRoot();
        root.gameObject.AddComponent<CarnageLeanplum>();
        LandingScreenContext landing = root.AddScreen<LandingScreenContext>("LandingScreen");
        EventDelegate.Set(landing.PlayButton.AddComponent<UIButton>().onClick, landing.LocalLoginCallback);
    }

    private static T AddScreen<T>(this ScreenManager screenManager, string name) where T : UIScreen
    {
        return CampaignScene.Child(screenManager.gameObject, name).AddComponent<T>();
    }
}
