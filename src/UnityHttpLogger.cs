using UnityEngine;

/// <summary>
/// Writes the online client's request log to the Unity log.
/// </summary>
public class UnityHttpLogger
{
    public void Log(string message)
    {
        Debug.Log("[Lucy] " + message);
    }

    public void LogError(string message)
    {
        Debug.LogError("[Lucy] " + message);
    }
}
