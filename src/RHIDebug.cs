using UnityEngine;

/// <summary>
/// Error log of the mesh and texture combining helpers: writes to the engine's log as an error.
/// </summary>
public static class RHIDebug
{
    public static void LogError(object message)
    {
        Debug.LogError(message);
    }
}
