/*
 * Singleton whose Initialize does nothing.
 */
using UnityEngine;
using Rules;
using Utilities;

public class GameplayTuningManager : Singleton<GameplayTuningManager>
{
    public void Initialize()
    {
        
    }
}
