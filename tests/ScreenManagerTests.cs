/*
 * Drives the ScreenManager through a UI root built by UIRoot. UIRoot resets the engine loop,
 * registers the scenes, loads the named screen prefab under the root and runs one frame. Each test
 * then acts through button clicks or direct manager calls. It checks the stack order
 * (GetScreenStack lists the top first), the order of push, pop, left and returned events, and
 * whether a closed screen compares equal to null after a later frame. The last two tests skip the
 * root and build GameObject hierarchies by hand to check how child parts are found by tag and by
 * name.
 */
using System.Collections.Generic;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;
using Xunit;

/// <summary>
/// The screen stack: the scene's screen at the bottom, pushes and pops in order with their events,
/// pops of screens below the top, overlays, dialogs, and parts bound by tag.
/// </summary>
public class ScreenManagerTests
{
    /// <summary>
    /// A UI root as a scene builds it, with the scene's own screen (a copy of the example's
    /// prefab) under it, after its first frame.
    /// </summary>
    private static ScreenManager UIRoot<T>() where T : UIScreen
    {
        // Reset comes first so objects and pending work from an earlier test do not reach this
        // one. The frame at the end runs before the tests read GetTopScreen.
        EngineLoop.Reset();
        Scenes.Register();
        ScreenManager manager = new GameObject("UI Root").AddComponent<ScreenManager>();
        // The prefab path is the constant prefix plus the type's name, so OptionsPopup loads
        // SCREEN_PREFAB_PATH + "OptionsPopup". Putting it under the manager's transform is what
        // makes it the scene's own screen at the bottom of the stack.
        Object.Instantiate(Resources.Load(ScreenManager.SCREEN_PREFAB_PATH + typeof(T).Name), manager.transform);
        EngineLoop.Frame();
        return manager;
    }

    [Fact]
    public void OptionsSubPopupIsPushedOverOptionsAndPoppingReturnsToIt()
    {
        ScreenManager manager = UIRoot<OptionsPopup>();
        OptionsPopup options = (OptionsPopup)manager.GetTopScreen();
        List<string> events = new List<string>();
        // ScreenPushed passes no argument, so the handler names the new top screen itself;
        // ScreenPopped passes the popped screen.
        manager.ScreenPushed += () => events.Add("pushed " + manager.GetTopScreen().name);
        manager.ScreenPopped += screen => events.Add("popped " + screen.name);
        EventDelegate.Add(options.OnLeft, () => events.Add("options left"));
        EventDelegate.Add(options.OnReturned, () => events.Add("options returned"));

        StartupScenes.Click(options, "ControlsLayoutButtonClicked");
        UIScreen controls = manager.GetTopScreen();
        Assert.IsType<ControlsPopup>(controls);
        // Top first: the sub popup, then options beneath it.
        Assert.Equal(new UIScreen[] { controls, options }, manager.GetScreenStack());

        StartupScenes.Click(controls, "CloseButton");
        // The closed popup is destroyed only once a frame runs, so this frame must come before the
        // null check. Unity's overloaded == makes a destroyed object equal null.
        EngineLoop.Frame();
        Assert.Same(options, manager.GetTopScreen());
        Assert.Equal(1, manager.ScreenCount());
        Assert.True(controls == null);
        // Options is left before the push is announced, and on close options hears it was returned
        // to before the pop event fires.
        Assert.Equal(new[] { "options left", "pushed ControlsPopup", "options returned", "popped ControlsPopup" }, events);
    }

    [Fact]
    public void PoppingByTypeTakesThatScreenFromUnderTheTopAndIgnoresAbsentTypes()
    {
        ScreenManager manager = UIRoot<OptionsPopup>();
        OptionsPopup options = (OptionsPopup)manager.GetTopScreen();
        StartupScenes.Click(options, "ControlsLayoutButtonClicked");
        // This is clicked on options although controls is on top, so the new screen lands above
        // controls: screen size, controls, options.
        StartupScenes.Click(options, "ScreenSizeButtonClicked");
        UIScreen screenSize = manager.GetTopScreen();
        bool returned = false;
        EventDelegate.Add(screenSize.OnReturned, () => returned = true);

        // No UserFeedbackPopup is on the stack, so the first call changes nothing. The second
        // takes controls from under the top; the top is unchanged, so screen size gets no
        // OnReturned.
        manager.PopScreen<UserFeedbackPopup>();
        manager.PopScreen<ControlsPopup>();
        Assert.Equal(new UIScreen[] { screenSize, options }, manager.GetScreenStack());
        Assert.False(returned);

        // This leaves only the bottom screen, options.
        manager.PopAllScreens(false);
        Assert.Equal(new UIScreen[] { options }, manager.GetScreenStack());
    }

    [Fact]
    public void AnOverlayIsShownOnceAboveTheStackUntilHidden()
    {
        ScreenManager manager = UIRoot<OptionsPopup>();
        UIScreen overlay = manager.ShowScreenOverlay<ServerCallInProgressOverlay>();
        // A second show of the same type returns the existing instance, so OverlayCount stays 1.
        // The overlay is not on the stack, so the top screen is still options.
        Assert.Same(overlay, manager.ShowScreenOverlay<ServerCallInProgressOverlay>());
        Assert.Same(overlay, manager.GetScreenOverlay("ServerCallInProgressOverlay"));
        Assert.Equal(1, manager.OverlayCount);
        Assert.IsType<OptionsPopup>(manager.GetTopScreen());

        manager.HideScreenOverlay<ServerCallInProgressOverlay>();
        // As with popped screens, the hidden overlay is destroyed only after a frame.
        EngineLoop.Frame();
        Assert.Equal(0, manager.OverlayCount);
        Assert.True(overlay == null);
    }

    [Fact]
    public void AFeatureButtonPressedOfflineRaisesADialogWhoseButtonPopsIt()
    {
        ScreenManager manager = UIRoot<OptionsPopup>();
        // The event bus, localisation and online manager must exist before the button is made, so
        // it can hear the state message and answer the press.
        Singleton<EventBus>.Create();
        LocManager.Create();
        CarnageOnlineManager.Create();
        GameObject quests = new GameObject("TimedQuestButton");
        quests.AddComponent<UIButton>();
        quests.AddComponent<FeatureButton>().m_FeatureType = FeatureButton.FeatureType.TimedQuest;
        // Sends the Unlocking state for TimedQuest before the click, matching the button's
        // m_FeatureType.
        Singleton<EventBus>.Instance.Send(new OnButtonStateChange { featureType = FeatureButton.FeatureType.TimedQuest, eventType = FeatureButton.ButtonEventType.Unlocking, condition = true });

        UICamera.Notify(quests, "OnClick", null);
        UIDialogScreen dialog = Assert.IsType<UIDialogScreen>(manager.GetTopScreen());
        // The title is compared with the localised string, not a literal, so the check holds in
        // any language.
        Assert.Equal(LocManager.Instance.GetLocString("connectionError_id"), dialog.m_titleLabel.text);

        // The dialog's first button is child 0 of its grid; clicking it pops the dialog and leaves
        // options on top.
        UICamera.Notify(dialog.m_buttonGrid.transform.GetChild(0).gameObject, "OnClick", null);
        Assert.IsType<OptionsPopup>(manager.GetTopScreen());
    }

    [Fact]
    public void TaggedFieldsAreFilledFromTheTaggedChild()
    {
        EngineLoop.Reset();
        GameObject tile = new GameObject("tile");
        GameObject description = new GameObject("text");
        description.transform.parent = tile.transform;
        // The tag id "Description" is what the RagTagAssembler matches against the tagged field of
        // StoreItemWithDescription on the parent.
        description.AddComponent<RagTag>().tagID = "Description";
        description.AddComponent<UILabel>().text = "A rusty blade";
        tile.AddComponent<StoreItemWithDescription>();
        tile.AddComponent<RagTagAssembler>();
        string shown = null;
        // onSelect is static, so this handler stays attached after the test; shown captures the
        // text ChangeDescription passes.
        StoreItemWithDescription.onSelect += text => shown = text;

        tile.GetComponent<StoreItemWithDescription>().ChangeDescription();
        Assert.Equal("A rusty blade", shown);
    }

    [Fact]
    public void AModuleFindsItsHiddenPartsByName()
    {
        EngineLoop.Reset();
        GameObject medals = new GameObject("medals");
        GameObject row = new GameObject("row");
        row.transform.parent = medals.transform;
        GameObject silver = new GameObject("MEDAL_1");
        silver.transform.parent = row.transform;
        silver.AddComponent<UISprite>();
        // MEDAL_1 is inactive and two levels down, so the module must search inactive descendants
        // to find it.
        silver.SetActive(false);
        MedalContainerModule module = medals.AddComponent<MedalContainerModule>();

        // Index 1 selects MEDAL_1; completing it activates that object.
        module.SetMedalCompleted(1);
        Assert.True(silver.activeSelf);
        Assert.Same(silver, module.GetMedal(1));
        // There is no MEDAL_0, so index 0 gives null.
        Assert.Null(module.GetMedal(0));
    }
}
