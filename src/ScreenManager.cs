using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screen stack of a scene's NGUI root; each scene holds one. A screen is pushed by type or
/// by prefab name: the prefab is loaded from Resources under SCREEN_PREFAB_PATH (named after the
/// type unless a name is given), instantiated under this object and named after the prefab; a
/// prefab that doesn't carry the screen component gets it added (a name alone stands for the
/// screen class of that name, or a plain UIScreen). The screens the scene is built with, the
/// active direct children of this object that carry a UIScreen (overlays shown before then
/// aside), are pushed at Start in sibling order. A popped screen is destroyed once its transition has played. Overlays are screens shown
/// above the stack without entering it. When the manager goes with its scene, its screens are
/// popped.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    public const string SCREEN_PREFAB_PATH = "Prefabs/Screens/";

    private static ScreenManager instance = null;
    public static ScreenManager Instance
    {
        get { return instance; }
    }

    public UICamera MainUICamera;

    /// <summary>
    /// Raised after a screen has been pushed and has run OnPush; it is then the top screen.
    /// </summary>
    public event Action ScreenPushed;

    /// <summary>
    /// Raised with the popped screen after it has run OnPop and the screen below has returned.
    /// </summary>
    public event Action<UIScreen> ScreenPopped;

    // The top screen comes first.
    private List<UIScreen> m_screenStack = new List<UIScreen>();
    private List<UIScreen> m_overlays = new List<UIScreen>();
    private List<UIScreen> m_closingScreens = new List<UIScreen>();

    public int OverlayCount
    {
        get { return m_overlays.Count; }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        List<UIScreen> sceneScreens = new List<UIScreen>();
        foreach (Transform child in transform)
        {
            UIScreen screen = child.GetComponent<UIScreen>();
            if (screen != null && child.gameObject.activeInHierarchy && !m_screenStack.Contains(screen) && !m_overlays.Contains(screen))
            {
                sceneScreens.Add(screen);
            }
        }
        foreach (UIScreen screen in sceneScreens)
        {
            Push(screen);
        }
    }

    void LateUpdate()
    {
        for (int i = m_closingScreens.Count - 1; i >= 0; i--)
        {
            UIScreen screen = m_closingScreens[i];
            if (screen == null || !screen.IsTransitioning)
            {
                m_closingScreens.RemoveAt(i);
                if (screen != null)
                {
                    Destroy(screen.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// The scene's screens go with it: they leave the stack and the overlays, then each runs
    /// OnPop, the top one first, so what their push set up (their listeners) goes too.
    /// </summary>
    void OnDestroy()
    {
        List<UIScreen> screens = new List<UIScreen>(m_screenStack);
        screens.AddRange(m_overlays);
        m_screenStack.Clear();
        m_overlays.Clear();
        foreach (UIScreen screen in screens)
        {
            if (screen != null)
            {
                screen.OnPop();
            }
        }
        if (instance == this)
        {
            instance = null;
        }
    }

    public T PushScreen<T>(string screenName = null) where T : UIScreen
    {
        return (T)Push(CreateScreen(screenName ?? typeof(T).Name, typeof(T), null));
    }

    public UIScreen PushScreen(string screenName, Transform parent = null)
    {
        return Push(CreateScreen(screenName, ScreenType(screenName), parent));
    }

    public T PushScreenIfNotOnTop<T>() where T : UIScreen
    {
        UIScreen top = GetTopScreen();
        return top != null && top.GetType() == typeof(T) ? (T)top : PushScreen<T>();
    }

    /// <summary>
    /// Pops the top screen, if any.
    /// </summary>
    public void PopScreen()
    {
        if (m_screenStack.Count > 0)
        {
            Pop(m_screenStack[0]);
        }
    }

    /// <summary>
    /// Pops the topmost screen of type T (that very type) wherever it stands; does nothing when
    /// none is pushed.
    /// </summary>
    public void PopScreen<T>() where T : UIScreen
    {
        UIScreen screen = m_screenStack.Find(s => s.GetType() == typeof(T));
        if (screen != null)
        {
            Pop(screen);
        }
    }

    /// <summary>
    /// Pops the topmost screen of that name wherever it stands; does nothing when none is pushed.
    /// </summary>
    public void PopScreen(string screenName)
    {
        UIScreen screen = m_screenStack.Find(s => s.name == screenName);
        if (screen != null)
        {
            Pop(screen);
        }
    }

    /// <summary>
    /// Pops every screen from the top down, the bottom one too when includeBottom is set.
    /// </summary>
    public void PopAllScreens(bool includeBottom)
    {
        while (m_screenStack.Count > (includeBottom ? 0 : 1))
        {
            Pop(m_screenStack[0]);
        }
    }

    /// <summary>
    /// Pops every screen above the topmost screen of type T, and that screen too when inclusive is
    /// set; does nothing when no T is pushed.
    /// </summary>
    public void PopAllScreensAbove<T>(bool inclusive) where T : UIScreen
    {
        UIScreen screen = m_screenStack.Find(s => s.GetType() == typeof(T));
        if (screen != null)
        {
            while (m_screenStack[0] != screen)
            {
                Pop(m_screenStack[0]);
            }
            if (inclusive)
            {
                Pop(screen);
            }
        }
    }

    public UIScreen GetTopScreen()
    {
        return m_screenStack.Count > 0 ? m_screenStack[0] : null;
    }

    /// <summary>
    /// The pushed screens, the top one first.
    /// </summary>
    public List<UIScreen> GetScreenStack()
    {
        return m_screenStack;
    }

    public int ScreenCount()
    {
        return m_screenStack.Count;
    }

    /// <summary>
    /// Shows the overlay of type T, or returns it when it is already shown.
    /// </summary>
    public T ShowScreenOverlay<T>() where T : UIScreen
    {
        T overlay = (T)m_overlays.Find(s => s.GetType() == typeof(T));
        return overlay != null ? overlay : (T)ShowOverlay(CreateScreen(typeof(T).Name, typeof(T), null));
    }

    /// <summary>
    /// Shows the overlay of that name, or returns it when it is already shown.
    /// </summary>
    public UIScreen ShowScreenOverlay(string screenName, Transform parent = null)
    {
        UIScreen overlay = GetScreenOverlay(screenName);
        return overlay != null ? overlay : ShowOverlay(CreateScreen(screenName, ScreenType(screenName), parent));
    }

    public void HideScreenOverlay<T>() where T : UIScreen
    {
        UIScreen overlay = m_overlays.Find(s => s.GetType() == typeof(T));
        if (overlay != null)
        {
            m_overlays.Remove(overlay);
            overlay.OnPop();
            m_closingScreens.Add(overlay);
        }
    }

    /// <summary>
    /// The shown overlay of that name, or null.
    /// </summary>
    public UIScreen GetScreenOverlay(string screenName)
    {
        return m_overlays.Find(s => s.name == screenName);
    }

    /// <summary>
    /// Takes the screen off the stack wherever it stands. It runs OnPop; when it was the top
    /// screen, the one below runs OnReturn. It is destroyed once its transition has played.
    /// </summary>
    internal void Pop(UIScreen screen)
    {
        bool wasTop = GetTopScreen() == screen;
        if (!m_screenStack.Remove(screen))
        {
            return;
        }
        screen.OnPop();
        m_closingScreens.Add(screen);
        if (wasTop && m_screenStack.Count > 0)
        {
            m_screenStack[0].OnReturn(screen);
        }
        if (ScreenPopped != null)
        {
            ScreenPopped(screen);
        }
    }

    private UIScreen Push(UIScreen screen)
    {
        UIScreen previous = GetTopScreen();
        m_screenStack.Insert(0, screen);
        if (previous != null)
        {
            EventDelegate.Execute(previous.OnLeft);
        }
        screen.OnPush();
        if (ScreenPushed != null)
        {
            ScreenPushed();
        }
        return screen;
    }

    private UIScreen ShowOverlay(UIScreen overlay)
    {
        m_overlays.Add(overlay);
        overlay.OnPush();
        return overlay;
    }

    private UIScreen CreateScreen(string screenName, Type screenType, Transform parent)
    {
        GameObject prefab = Resources.Load(SCREEN_PREFAB_PATH + screenName) as GameObject;
        GameObject screenObject = NGUITools.AddChild((parent != null ? parent : transform).gameObject, prefab);
        screenObject.name = screenName;
        UIScreen screen = screenObject.GetComponent(screenType) as UIScreen;
        return screen != null ? screen : (UIScreen)screenObject.AddComponent(screenType);
    }

    private static Type ScreenType(string screenName)
    {
        Type type = typeof(ScreenManager).Assembly.GetType(screenName);
        return type != null && typeof(UIScreen).IsAssignableFrom(type) ? type : typeof(UIScreen);
    }
}
