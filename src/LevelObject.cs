using System.Collections.Generic;
using TalviNia;
using UnityEngine;

/// <summary>
/// Base LevelObject class for any object that needs additional loading and logic during Level Loading.
/// Two new phases occur during scene initialization
/// 
/// 1) Preload - On every object... this happens BEFORE any loading. Start your loads here
/// 2) LoadEnvironment - After preloading has initiated but before all objects are awake.
/// 
/// Example usage
/// 
/// public override void Preload()
/// {
///     // Stuff that would normally occur in awake, but before LoadEnvironment, hit this
/// }
/// 
/// public override TransitionManager.AsyncLoadOp LoadEnvironment(List&lt;LevelObject&gt; environmentObjects)
/// {
///     // Load stuff that might be Asyncronously here, bundles, scenes
/// }
/// </summary>
public class LevelObject : MonoBehaviour
{       
    /// <summary>
    /// Override preload when work has to happen before any loading
    /// </summary>
    public virtual void Preload()
    {   
    }

    /// <summary>
    /// Override load when loading stuff asynchronously from within
    /// </summary>
    /// <returns></returns>
    public virtual TransitionManager.AsyncLoadOp LoadEnvironment(List<LevelObject> environmentObjects)
    {
        // By default there is nothing to load, so the loader's wait loop for this object ends
        // immediately.
        return TransitionManager.AsyncLoadOp.NoOp;
    }

    /// <summary>
    /// Character spawn load support.
    /// </summary>
    public virtual void SpawnCharacters()
    {
    }
       
    /// <summary>
    /// Called after LevelManager.__instance.MainPlayer is set up
    /// </summary>
    public virtual void MainPlayerReady(ComponentAccessor mainPlayerAccessor)
    {
    }

    /// <summary>
    /// Override unload when cleaning up
    /// </summary>
    public virtual void Unload()
    {
    }   

    /// <summary>
    /// Objects created outside a transition never go through the loader's MainPlayerReady pass, so
    /// they get the main player here instead. During a transition they skip this call, because
    /// LevelLoader calls MainPlayerReady on them itself.
    /// </summary>
    public void Awake()
    {
        if (!Singleton<TransitionManager>.Instance.IsTransitioning)
        {
            if (Singleton<LevelManager>.Exists)
            {
                MainPlayerReady(Singleton<LevelManager>.Instance.MainPlayer);
            }
            else
            {
                // LevelManager only exists between LevelLoader.OnPush and OnUnloadScene.
                GARLETORDebug.LogError("Sadly no LevelManager has been instantiated, that seems unreasonable");
            }
        }
    }
}
