using System.Collections.Generic;
using TalviNia;
using UnityEngine;

/// <summary>
/// The options screens' prefabs, as their assets would carry them, for the tests. Buttons send
/// their message to the screen (NGUI's button message, whose wiring survives instantiation); the
/// fields NGUI leaves empty to mean "none" or "this object" are set so. The options menu holds
/// its buttons in a column that key navigation moves through, the audio panel with the music
/// volume slider, the language list, the title, and the player id and version labels. The
/// settings popup of the in-game options holds the music, sound effects and quality toggles and
/// the reset button; the reset confirmation carries the reset helper its buttons report to.
/// </summary>
public static class OptionsScreens
{
    public static readonly string[] MenuButtons =
    {
        "UserFeedbackButtonClicked", "ControlsLayoutButtonClicked", "ScreenSizeButtonClicked",
        "MoreGamesButtonClicked", "PrivacyPolicyButtonClicked", "QuitGameButtonClicked",
    };

    public static void Register()
    {
        GameObject menu = Prefab("OptionsPopup");
        menu.AddComponent<OptionsPopup>();
        UIScreenKeyNavigation keyNavigation = menu.AddComponent<UIScreenKeyNavigation>();
        Object.DestroyImmediate(keyNavigation.selectOnPush.gameObject);
        GameObject buttons = Child(menu, "Buttons");
        for (int i = 0; i < MenuButtons.Length; i++)
        {
            GameObject button = Button(buttons, MenuButtons[i], menu);
            button.transform.localPosition = new Vector3(0f, -40f * i, 0f);
            UIKeyNavigation navigation = button.AddComponent<UIKeyNavigation>();
            navigation.onUp = navigation.onDown = navigation.onLeft = navigation.onRight = null;
            if (i == 0)
            {
                keyNavigation.selectOnPush = navigation;
            }
        }

        GameObject audioPanel = Child(menu, "AudioPanel");
        audioPanel.SetActive(false);
        Toggle(Child(buttons, "AudioButton"), audioPanel, buttons, true);
        Toggle(Child(audioPanel, "BackButton"), audioPanel, buttons, false);
        Child(audioPanel, "MusicSlider").AddComponent<AudioCategoryVolumeSlider>().audioCategories.Add("Music");

        GameObject language = Child(menu, "Language");
        UIPopupList list = language.AddComponent<UIPopupList>();
        list.eventReceiver = language;
        language.AddComponent<LanguageManager>().PopupList = list;
        Label<LocaliseLabelNGUIHelpers>(menu, "Title", (helper, label) =>
        {
            helper.parentLabel = label;
            helper.locID = "popup_options_title";
        });
        Label<OptionsPopupPlayerIdLabel>(menu, "PlayerId", (helper, label) => helper.m_playerIdValue = label);
        Label<OptionsPopupVersionLabel>(menu, "Version", (helper, label) => helper.m_versionLabel = label);

        GameObject settings = Prefab("SettingsPopup");
        settings.AddComponent<Popup>();
        settings.AddComponent<SettingsController>();
        foreach (string id in new[] { "Music", "SFX", "Quality" })
        {
            GameObject item = Child(settings, id);
            SettingsItemModule module = item.AddComponent<SettingsItemModule>();
            module.ID = id;
            module.LocIDs = id == "Quality" ? new[] { "quality_fastest", "quality_beautiful" } : new[] { "option_on", "option_off" };
            Button(item, "RightButtonToggle", item);
        }
        Button(settings, "ResetProgress", settings);

        GameObject reset = Prefab("ResetProgressPopup");
        Popup confirmation = reset.AddComponent<GenericPopup>();
        reset.AddComponent<ResetProgressHelper>();
        Message(confirmation.Ok.gameObject, "ResetConfirmed", reset);
        Message(confirmation.Cancel.gameObject, "ResetAborted", reset);
    }

    /// <summary>
    /// Clicks the child at that path of the top screen.
    /// </summary>
    public static void Click(string path)
    {
        UICamera.Notify(ScreenManager.Instance.GetTopScreen().transform.Find(path).gameObject, "OnClick", null);
    }

    private static GameObject Prefab(string name)
    {
        return (GameObject)Resources.Load(ScreenManager.SCREEN_PREFAB_PATH + name);
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static GameObject Button(GameObject parent, string message, GameObject target)
    {
        GameObject button = Child(parent, message);
        Message(button, message, target);
        return button;
    }

    private static void Message(GameObject button, string message, GameObject target)
    {
        UIButtonMessage buttonMessage = button.AddComponent<UIButtonMessage>();
        buttonMessage.target = target;
        buttonMessage.functionName = message;
    }

    private static void Toggle(GameObject button, GameObject panel, GameObject hidden, bool show)
    {
        OptionsToggleButton toggle = button.AddComponent<OptionsToggleButton>();
        toggle.optionsMenu = panel;
        toggle.showOptionMenu = show;
        toggle.hideUIList = new List<GameObject> { hidden };
    }

    private static void Label<T>(GameObject parent, string name, System.Action<T, UILabel> wire) where T : Component
    {
        GameObject child = Child(parent, name);
        UILabel label = child.AddComponent<UILabel>();
        wire(child.AddComponent<T>(), label);
    }
}
