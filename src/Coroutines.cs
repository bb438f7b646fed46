using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutines that run an action later: after some seconds, some frames, the next frame, or once
/// a condition holds. Start them with StartCoroutine on the component that owns the wait.
/// </summary>
public static class Coroutines
{
    public delegate bool Condition();

    public static IEnumerator Delay(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    public static IEnumerator DelayFrames(int frames, Action action)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        action();
    }

    public static IEnumerator DelayOneFrame(Action action)
    {
        return DelayFrames(1, action);
    }

    /// <summary>
    /// Checks the condition every frame, or every interval seconds when interval is above 0, and
    /// runs the action on the first check that holds; a condition that holds at once runs it
    /// without waiting.
    /// </summary>
    public static IEnumerator WaitForCondition(Condition condition, Action action, float interval = 0f)
    {
        while (!condition())
        {
            if (interval > 0f)
            {
                yield return new WaitForSeconds(interval);
            }
            else
            {
                yield return null;
            }
        }
        action();
    }
}
