/*
 * Loads Unity objects by name and folder, trying the asset bundle manager first and falling back
 * to Resources, and caches each found object in a two-level dictionary keyed by normalized folder
 * and then asset name. GetAsset normalizes the path and returns a cached object when there is one;
 * otherwise it calls LoadAsset, which fills the cache. The unload methods drop cache entries, and
 * ReleaseAllAssets empties everything over several frames as a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class AssetManager : Singleton<AssetManager>
{
    /// <summary>
    /// The outer key is the folder exactly as GetAsset leaves it: empty, or ending in '/'.
    /// UnloadAsset and UnloadByPath do not normalize, so their callers must pass that same form.
    /// </summary>
    private Dictionary<
        string,
        Dictionary<string, AssetObjectSource>> byPath = new Dictionary<string, Dictionary<string, AssetObjectSource>>();

    /// <summary>
    /// This one operation object is shared by every release and starts as done, so the first call
    /// can begin.
    /// </summary>
    private TransitionManager.AsyncLoadOp releaseOp = new TransitionManager.AsyncLoadOp { isDone = true };

    public AssetManager()
    {
        
    }

    public bool IsLoadingEnabled { get; set; }

    /// <summary>
    /// Until this runs, LoadAsset logs an error for each load but still goes on to load.
    /// </summary>
    public void Initialize()
    {
        IsLoadingEnabled = true;
    }

    private void ExportCommonAssets()
    {
    }
    
    
    public void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Example: GetAsset("Sfx/Boom", "Audio") turns the path into "Audio/", joins it to
    /// "Audio/Sfx/Boom", then splits at the last slash into name "Boom" and path "Audio/Sfx/". An
    /// empty path with a slash-free name keeps the empty key.
    /// </summary>
    public Object GetAsset(string assetName, string path = "")
    {
        if (!path.EndsWith("/") && path != string.Empty)
        {
            path += "/";
        }

        if (assetName.Contains("/"))
        {
            string totalPath = path + assetName;
            assetName = totalPath.Substring(totalPath.LastIndexOf('/') + 1);

            path = totalPath.Substring(0, totalPath.LastIndexOf('/') + 1);
        }

        // The path entry is created even when the load below fails, and LoadAsset relies on it
        // existing when it stores its result.
        if (byPath.ContainsKey(path) == false)
        {
            byPath.Add(path, new Dictionary<string, AssetObjectSource>());
        }

        Dictionary<string, AssetObjectSource> curPathDict = byPath[path];

        if (curPathDict.ContainsKey(assetName))
        {
            return curPathDict[assetName].GetObject();
        }

        // Failed loads are not cached, so a missing asset is looked up and logged again on every
        // call.
        Object obj = LoadAsset(assetName, path);

        return obj;
    }

    public void PreloadAsset(string assetName, string path = "")
    {
        GetAsset(assetName, path);
    }

    private Object LoadAsset(string assetName, string assetPath = "")
    {
        if (IsLoadingEnabled == false)
        {
            GARLETORDebug.LogError(string.Format("LoadAsset '{0}' was called when loading was disabled!!!", assetName));
        }

        Object obj = null;
        bool isFromBundle = false;

        // The flag recorded here decides whether UnloadAsset may later free the object.
        obj = CarnageAssetBundleManager.Instance.GetFromBundle(assetName, assetPath);

        if (null != obj)
        {
            isFromBundle = true;
        }
        else
        {
            obj = Resources.Load(assetPath + assetName);
        }

        if(!(obj == null))
        {
            AssetObjectSource source = new AssetObjectSource(obj, isFromBundle);
            byPath[assetPath][assetName] = source;
        }
        else
        {
            GARLETORDebug.LogError("AssetManager: Could not find asset. (Path)Name: (" + assetPath + ")" + assetName);
        }

        return obj;
    }

    public TransitionManager.AsyncLoadOp ReleaseAllAssets()
    {
        // A call made during a running release gets the same operation instead of starting a
        // second coroutine.
        if (releaseOp.isDone == false)
        {
            return releaseOp;
        }

        releaseOp.isDone = false;

        StartCoroutine(ReleaseAllAssetsRaw(releaseOp));

        return releaseOp;
    }

    public IEnumerator ReleaseAllAssetsRaw(TransitionManager.AsyncLoadOp op)
    {
        // The cache is emptied before UnloadUnusedAssets so that its references no longer keep the
        // objects loaded.
        byPath.Clear();

        CarnageAssetBundleManager.Instance.ReleaseAssetBundles();

        AsyncOperation aso = Resources.UnloadUnusedAssets();

        while (false == aso.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // One more frame passes after the unload completes, before garbage collection is requested
        // and the operation is marked done.
        yield return new WaitForEndOfFrame();

        MemoryManager.Instance.GCCollect();
        
        op.isDone = true;
    }

    /// <summary>
    /// Example: an asset fetched with GetAsset("Boom", "Audio") is stored under "Audio/", so
    /// UnloadAsset("Boom", "Audio") takes the missing-path branch.
    /// </summary>
    public void UnloadAsset(string name, string path)
    {
        if (byPath.ContainsKey(path) == true)
        {

            if (byPath[path].ContainsKey(name))
            {
                AssetObjectSource source = byPath[path][name];

                // Bundle-sourced entries stay cached and are not unloaded; only objects loaded
                // through Resources are removed and freed.
                if (!source.IsFromBundle())
                {
                    byPath[path].Remove(name);

                    Resources.UnloadAsset(source.obj);
                }
            }
            else
            {
                GARLETORDebug.LogError("AssetManager: Tried to UnloadAsset with a path (" + path + ") that does not contain the asset requested: " + name);

                foreach (KeyValuePair<string, AssetObjectSource> data in byPath[path])
                {
                    GARLETORDebug.LogError("asset: " + data.Key);
                }
            }
        }
        else
        {
            GARLETORDebug.LogError("AssetManager: Tried to UnloadAsset with a path (" + path + ")that does not contain any loaded assets");
        }
    }

    public void UnloadByPath(string path)
    {
        // Only the cache entries are dropped: the objects are not unloaded, and the empty path
        // entry is kept.
        if (byPath.ContainsKey(path) == true)
        {
            byPath[path].Clear();
        }
    }

    public void UnloadAssetBundles()
    {
    }

    public void UnloadAll()
    {
        foreach(KeyValuePair<string, Dictionary<string, AssetObjectSource>> data in byPath)
        {
            UnloadByPath(data.Key);
        }
    }

    public void PrintAssetLog()
    {
        StringBuilder log = new StringBuilder();

        log.AppendLine("------------- AssetManager ---------------");

        foreach (KeyValuePair<string, Dictionary<string, AssetObjectSource>> data in byPath)
        {
            if (string.IsNullOrEmpty(data.Key))
            {
                log.AppendLine(" [<empty>]");
            }
            else
            {
                log.AppendLine(" [" + data.Key + "]");
            }

            Dictionary<string, AssetObjectSource> oDict = byPath[data.Key];

            foreach (KeyValuePair<string, AssetObjectSource> data2 in oDict)
            {
                AssetObjectSource source = data2.Value;

                if (source.IsFromBundle())
                {
                    log.AppendLine("    " + data2.Key + " (BUNDLE)");
                }
                else
                {
                    log.AppendLine("    " + data2.Key);
                }
            }
            log.AppendLine(" ");
        }
        log.AppendLine(" ");

    }

    public class AssetObjectSource
    {
        public Object obj;
        public bool assetBundle;

        public AssetObjectSource(Object obj, bool assetBundle = false)
        {
            this.obj = obj;
            this.assetBundle = assetBundle;
        }

        public Object GetObject()
        {
            return this.obj;
        }

        public bool IsFromBundle()
        {
            return this.assetBundle;
        }

    };


}
