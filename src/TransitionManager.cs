using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class TransitionManager : Singleton<TransitionManager>
{
    private AsyncLoadOp loadOp;

    private List<TransitionListener> listeners = new List<TransitionListener>();

    public TransitionManager() { }

    public void Register(TransitionListener listener)
    {
        // Duplicates are rejected and logged, so each listener is notified once per phase.
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
        else
        {
            GARLETORDebug.LogError("trying to add duplicate listener!!");
        }
    }

    public AsyncLoadOp Transition(string lastSceneName, string nextSceneName, bool heavyTransition)
    {
        // Requires Initialize to have run first, or loadOp is null. While a transition is running,
        // the call starts nothing and returns the op already in flight, so callers can poll that
        // one object.
        if (loadOp.isDone)
        {
            // Cleared before the coroutine starts, so IsTransitioning reads true at once and a
            // second call in the same frame is ignored.
            loadOp.isDone = false;
            TransitionParams transition = new TransitionParams()
            {
                leavingSceneName = lastSceneName,
                nextSceneName = nextSceneName
            };

            StartCoroutine(TransitionCoroutine(transition, heavyTransition));
        }
        return loadOp;
    }

    public void Initialize()
    {
        loadOp = new AsyncLoadOp() { isDone = true };
    }

    public bool IsTransitioning { get { return !loadOp.isDone; } }

    public class TransitionParams
    {
        public string leavingSceneName;
        public string nextSceneName;

        public TransitionParams() { }
    }
    public class AsyncLoadOp
    {
        public bool isDone;
        public bool forgetMe;

        public AsyncLoadOp() { }

        // statics
        public static readonly AsyncLoadOp NoOp = new AsyncLoadOp() { isDone = true };
        /// <summary>
        /// These are shared instances. Setting isDone back to false on either would affect every
        /// holder.
        /// </summary>
        public static readonly AsyncLoadOp NoOpAndForget = new AsyncLoadOp() { isDone = true, forgetMe = true };
    }

    /**
     * @brief main thread that controls the order of transition.  does the following:
     *            * starts the transition FX and waits until its done
     *            * loads asset bundle dependencies if needed and waits until done
     *            * loads next scene
     *            * waits until all scripts say they're done
     *            * once scripts are done,  starts the FX and waits until its done
     *            * then ends
     */
    private IEnumerator TransitionCoroutine(TransitionParams transition, bool heavyTransition)
    {
        // record start time
        float startTime = Time.time;

        TransitionMonitor transitionMonitor = Singleton<GameManager>.Instance.TransitionWipe.GetComponent<TransitionMonitor>();
        AsyncLoadOp currentOp = transitionMonitor.StartExit();
        while (!currentOp.isDone)
        {
            yield return null;
        }

        // do some stuff on the last scene
        if (heavyTransition)
        {
            // have scripts unload their stuff while the user sees the load screen
            Singleton<AssetManager>.Instance.IsLoadingEnabled = false;
            // Loading stays disabled from here until ReleaseAllAssets finishes, covering the
            // listeners' unload and the purge.
            IEnumerator routine = UnloadScene(transition);
            yield return StartCoroutine(routine);
            (routine as IDisposable).Dispose();

            // call the unload trigger for the old scene
            ComponentAccessor.OnUnload();

            // clear component cache
            UnityObjectNameCache.Clear();

            // purge the asset manager
            currentOp = Singleton<AssetManager>.Instance.ReleaseAllAssets();
            while (!currentOp.isDone)
            {
                yield return null;
            }
            Singleton<AssetManager>.Instance.IsLoadingEnabled = true;

            // run the dummy transition screen
            Application.LoadLevel("transition_screen");
            // Waits for the newly loaded scene to provide a ScreenManager before doing the next
            // step.
            while (ScreenManager.Instance == null)
            {
                yield return null;
            }

            // now while the user is seeing this boring load screen,
            // start loading asset bundle dependency and wait until its done...
            currentOp = LoadAndMountAssetBundleDependencies(transition);
            while (!currentOp.isDone)
            {
                yield return null;
            }

            // now load next scene
            Application.LoadLevel(transition.nextSceneName);

            // wait until the next scene comes up
            while (ScreenManager.Instance == null)
            {
                yield return null;
            }

            if (transition.nextSceneName == "1. prototype_level")
            {
                // The level scene also needs its LevelManager before listeners load assets.
                while (!Singleton<LevelManager>.Exists)
                {
                    yield return null;
                }
            }

            // after we have the level, we need to get the asset
            routine = LoadSceneAssets(transition);
            yield return StartCoroutine(routine);
            (routine as IDisposable).Dispose();

            // For the level scene, loading is switched off again once listeners have loaded their
            // assets.
            if (transition.nextSceneName == "1. prototype_level")
            {
                Singleton<AssetManager>.Instance.IsLoadingEnabled = false;
            }

            // purge now unused asset bundles
            if (transition.nextSceneName == "1. prototype_level")
            {
                Singleton<CarnageAssetBundleManager>.Instance.ReleaseAssetBundles();
            }
            else
            {
                Singleton<CarnageAssetBundleManager>.Instance.UnloadUneededAssets(BundleInfo.Type.LEVEL, false);
            }

            // all systems are a go, return to dudes for a follow-up
            routine = LoadSceneComplete(transition);
            yield return StartCoroutine(routine);
            (routine as IDisposable).Dispose();
        }
        else
        {
            Application.LoadLevel(transition.nextSceneName);

            // we did a seamless transition
            // wait until the next scene comes up
            while (ScreenManager.Instance == null)
            {
                yield return null;
            }
        }

        // low memory stuff
        if (transitionMonitor.m_lowMemoryWarningMessage.activeSelf)
        {
            yield return null;
        }

        currentOp = transitionMonitor.StartEnter();
        while (!currentOp.isDone)
        {
            yield return null;
        }

        // DONE!
        loadOp.isDone = true;
    }

    private IEnumerator UnloadScene(TransitionParams transition)
    {
        // The index moves on only when the listener is kept. With listeners [A, B, C], if B
        // throws, B is removed and i stays 1, so C runs next. A listener that throws is dropped
        // for every later transition too.
        for (int i = 0; i < listeners.Count;)
        {
            AsyncLoadOp currentOp = null;

            try
            {
                currentOp = listeners[i].OnUnloadScene(transition);
            }
            catch (Exception)
            {
                listeners.RemoveAt(i);
                continue;
            }

            // A null result means there is nothing to wait for.
            if(currentOp != null)
            {
                while (!currentOp.isDone)
                {
                    yield return null;
                }
            }

            // Gives each listener at least one frame before the next one starts.
            yield return null;

            // A listener that returns NoOpAndForget, or any op with forgetMe set, is removed after
            // this call.
            if (currentOp != null && currentOp.forgetMe)
            {
                listeners.RemoveAt(i);
            }
            else
            {
                ++i;
            }

            // now, will try next listener in the next iteration of the while loop
            currentOp = null;

            // try and clean up memory
            Singleton<MemoryManager>.Instance.GCCollect();
        }

        yield return null;
    }

    private IEnumerator LoadSceneAssets(TransitionParams transition)
    {
        for (int i = 0; i < listeners.Count;)
        {
            AsyncLoadOp currentOp = null;

            try
            {
                currentOp = listeners[i].OnLoadSceneAssets(transition);
            }
            catch (Exception)
            {
                listeners.RemoveAt(i);
                continue;
            }

            if(currentOp != null)
            {
                while (!currentOp.isDone)
                {
                    yield return null;
                }
            }

            yield return null;

            if (currentOp != null && currentOp.forgetMe)
            {
                listeners.RemoveAt(i);
            }
            else
            {
                ++i;
            }

            // now, will try next listener in the next iteration of the while loop
            currentOp = null;
        }

        yield return null;
    }

    private IEnumerator LoadSceneComplete(TransitionParams transition)
    {
        for (int i = 0; i < listeners.Count;)
        {
            AsyncLoadOp currentOp = null;

            try
            {
                currentOp = listeners[i].OnLoadingSceneComplete(transition);
            }
            catch (Exception)
            {
                listeners.RemoveAt(i);
                continue;
            }

            if(currentOp != null)
            {
                while (!currentOp.isDone)
                {
                    yield return null;
                }
            }

            yield return null;

            if (currentOp != null && currentOp.forgetMe)
            {
                listeners.RemoveAt(i);
            }
            else
            {
                ++i;
            }

            // now, will try next listener in the next iteration of the while loop
            currentOp = null;
        }

        yield return null;
    }

    /**
     * @brief start and return the async load op to the caller.  returns an async load op
     *        back to the caller so caller can check on the state of loading.  loading will
     *        occur in a coroutine.
     */
    private AsyncLoadOp LoadAndMountAssetBundleDependencies(TransitionParams transition)
    {
        AsyncLoadOp alo = new AsyncLoadOp();
        StartCoroutine(LoadAndMountAssetBundleDependenciesCoroutine(alo, transition));
        return alo;
    }

    /**
     * @brief async load method
     */
    private IEnumerator LoadAndMountAssetBundleDependenciesCoroutine(AsyncLoadOp alo, TransitionParams transition)
    {
        // Without the bundle manager or before its first download finishes, nothing is queued and
        // the op is just marked done.
        if (Singleton<CarnageAssetBundleManager>.Exists && Singleton<CarnageAssetBundleManager>.Instance.InitialDownloadComplete)
        {
            // preload needed level bundles
            string loadingLevelName = string.Empty;
            if (transition.nextSceneName == "1. prototype_level"
                && !string.IsNullOrEmpty(Singleton<GameManager>.Instance.SessionData.sceneDefinitionName))
            {
                Rules.Scene currentScene = Rules.RulesManager.Instance().GetByName<Rules.Scene>(
                                    Singleton<GameManager>.Instance.SessionData.sceneDefinitionName, true);
                if (currentScene != null)
                {
                    List<string> assetNames = currentScene.GetStringListOfAllAssets();
                    // Entries are overwritten in place with scene names. If several are bundles,
                    // the last one wins.
                    for (int i = 0; i < assetNames.Count; ++i)
                    {
                        assetNames[i] = CarnageAssetBundleManager.GetSceneNameFromAssetPath(assetNames[i]);
                        if (Singleton<CarnageAssetBundleManager>.Instance.IsBundle(assetNames[i]))
                        {
                            loadingLevelName = assetNames[i];
                        }
                    }
                    // Only queued when not already held as a level bundle.
                    if (!string.IsNullOrEmpty(loadingLevelName)
                        && !Singleton<CarnageAssetBundleManager>.Instance.HasBundle(loadingLevelName, BundleInfo.Type.LEVEL))
                    {
                        Singleton<CarnageAssetBundleManager>.Instance.EnqueueAssetBundle(loadingLevelName, BundleInfo.Type.LEVEL);
                    }
                }
            }
            else
            {
                // Any screen other than the level drops level bundles here, before its own bundles
                // are queued.
                Singleton<CarnageAssetBundleManager>.Instance.UnloadUneededAssets(BundleInfo.Type.LEVEL, true);
            }

            // load bundles for scene
            bool loadAllCharacters = false;
            if (transition.nextSceneName == "1. prototype_level")
            {
                Singleton<CarnageAssetBundleManager>.Instance.EnqueueAssetBundle("VFXBundle", BundleInfo.Type.PREFAB);
                Singleton<CarnageAssetBundleManager>.Instance.EnqueueAssetBundle("PrefabBundle01", BundleInfo.Type.PREFAB);

                Singleton<CarnageAssetBundleManager>.Instance.EnqueueAssetBundle("LevelPrefabs", BundleInfo.Type.PREFAB);
                Singleton<CarnageAssetBundleManager>.Instance.EnqueueAssetBundle("MusicWarBoss", BundleInfo.Type.PREFAB);
                Singleton<CarnageAssetBundleManager>.Instance.EnqueueAssetBundle("MusicLevels", BundleInfo.Type.PREFAB);
            }
            else
            {
                // Every non-level screen queues CampaignMaps. Only the inventory screen adds the
                // results music.
                if (transition.nextSceneName == "inventory_screen")
                {
                    Singleton<CarnageAssetBundleManager>.Instance.EnqueueAssetBundle("MusicLevelResults", BundleInfo.Type.PREFAB);
                }
                else if (transition.nextSceneName == "purchase_character_screen" || transition.nextSceneName == "campaign_screen")
                {
                    loadAllCharacters = true;
                }
                Singleton<CarnageAssetBundleManager>.Instance.EnqueueAssetBundle("CampaignMaps", BundleInfo.Type.PREFAB);
            }

            // The purchase and campaign screens queue every character bundle. Other screens queue
            // only the active character.
            if (loadAllCharacters)
            {
                foreach (string charBundle in Singleton<CarnageAssetBundleManager>.Instance.GetBundleNamesByType(BundleInfo.Type.CHARACTER))
                {
                    Singleton<CarnageAssetBundleManager>.Instance.EnqueueAssetBundle(charBundle, BundleInfo.Type.CHARACTER);
                }
            }
            else
            {
                Singleton<CarnageAssetBundleManager>.Instance.EnqueueAssetBundle(CarnageOnlineManager.Instance.Client.ActiveCharacterName, BundleInfo.Type.CHARACTER);
            }

            // Everything queued above is fetched together, and the loop waits for all of it.
            Singleton<CarnageAssetBundleManager>.Instance.DownloadQueued();
            while (!Singleton<CarnageAssetBundleManager>.Instance.DownloadsComplete)
            {
                yield return null;
            }

            // are we loading a bundled level?
            // then pre-load it unless it's a streamed scene bundle
            if (!string.IsNullOrEmpty(loadingLevelName))
            {
                AssetBundle bundle = Singleton<CarnageAssetBundleManager>.Instance.GetLevelBundle(loadingLevelName);
                // Streamed scene bundles hold scenes rather than loadable assets, so only other
                // bundles are preloaded.
                if (null != bundle
                    && !bundle.isStreamedSceneAssetBundle)
                {
                    bundle.LoadAllAssets();
                }
            }
        }

        // done
        alo.isDone = true;
        yield return null;
    }

    /// <summary>
    /// Calls to these compile away unless the symbol is defined.
    /// </summary>
    [Conditional("GARLETOR_DEBUG_BUILD")]
    private void Log(string message, params object[] args)
    {
    }

    [Conditional("GARLETOR_DEBUG_TRACE")]
    private void Trace(string message, params object[] args)
    {
    }
}
