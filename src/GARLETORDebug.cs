using UnityEngine;

/// <summary>
/// The game's error log: writes to the engine's log as an error.
/// </summary>
public static class GARLETORDebug
{
    public static void LogError(object message)
    {
        Debug.LogError(message);
    }
}
