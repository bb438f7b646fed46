using UnityEngine;

/// <summary>
/// The scenes start-up goes through, for the tests: the game loader's scene (the game manager with
/// its wipe, the loader with its loading screen), the transition screen and the landing screen,
/// each under a UI root with its screen manager; and the prefabs start-up instantiates.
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
            wipe.AddComponent<TransitionMonitor>();
            wipe.SetActive(false);
            new GameObject("GameLoader").AddComponent<GameLoader>().loadingScreen.transform.parent = UIRoot().transform;
        });
        EngineLoop.RegisterScene("transition_screen", () => AddChild<TransitionScreenContext>(UIRoot()));
        EngineLoop.RegisterScene("LandingScreen", () => AddChild<LandingScreenContext>(UIRoot()));
        ((GameObject)Resources.Load("Prefabs/AudioController_FE")).AddComponent<AudioController>().AudioCategories =
            new[] { new AudioCategory { Name = "Music", AudioItems = new[] { new AudioItem { Name = "music_landing" } } } };
        ((GameObject)Resources.Load("ObjectTemplate")).AddComponent<ObjectDescription>();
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
