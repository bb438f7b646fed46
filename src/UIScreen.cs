using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen on the ScreenManager stack. The manager calls OnPush when it is pushed, OnPop when it
/// is popped and OnReturn when the screen above it is popped; overrides call the base, which plays
/// the screen's transition tweens (forward on push, in reverse on pop) and runs the matching
/// delegate list. OnLeft runs when another screen is pushed over this one.
/// </summary>
public class UIScreen : MonoBehaviour
{
    public UITweener[] transitionTweens;

    public List<EventDelegate> OnPushed = new List<EventDelegate>();
    public List<EventDelegate> OnPopped = new List<EventDelegate>();
    public List<EventDelegate> OnReturned = new List<EventDelegate>();
    public List<EventDelegate> OnLeft = new List<EventDelegate>();

    public bool IsPushed
    {
        get { return ScreenManager.Instance != null && ScreenManager.Instance.GetScreenStack().Contains(this); }
    }

    public bool IsOnTop
    {
        get { return ScreenManager.Instance != null && ScreenManager.Instance.GetTopScreen() == this; }
    }

    /// <summary>
    /// True while a push or pop transition tween is playing.
    /// </summary>
    public bool IsTransitioning
    {
        get
        {
            foreach (UITweener tween in transitionTweens)
            {
                if (tween != null && tween.enabled)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public virtual void Awake()
    {
    }

    public virtual void OnPush()
    {
        foreach (UITweener tween in transitionTweens)
        {
            tween.PlayForward();
        }
        EventDelegate.Execute(OnPushed);
    }

    public virtual void OnPop()
    {
        foreach (UITweener tween in transitionTweens)
        {
            tween.PlayReverse();
        }
        EventDelegate.Execute(OnPopped);
    }

    public virtual void OnReturn(UIScreen fromScreen)
    {
        EventDelegate.Execute(OnReturned);
    }

    /// <summary>
    /// Pops this screen wherever it stands on the stack; also the target of close buttons.
    /// </summary>
    public void PopMe()
    {
        ScreenManager.Instance.Pop(this);
    }
}
