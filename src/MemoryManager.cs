using System;
using UnityEngine;

/// <summary>
/// Watches memory: isLowMemoryWarningMessage is raised when the platform reports low memory, and
/// the transition screen reads and clears it; GCCollect frees what the game no longer holds.
/// </summary>
public class MemoryManager : Singleton<MemoryManager>
{
    public bool isLowMemoryWarningMessage;

    public void GCCollect()
    {
        GC.Collect();
    }
}
