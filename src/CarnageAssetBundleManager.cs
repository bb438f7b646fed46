/*
 * Downloads, keeps and unloads Unity asset bundles from a remote path, sorted into prefab, level
 * and character groups. Initialize builds the base path and requests a version list, and most name
 * lookups cannot run until that list arrives. DownloadInitialBundles and EnqueueAssetBundle put
 * bundles on a queue, and DownloadCoroutine works through it one bundle at a time. It skips a
 * bundle whose saved CRC matches the remote one when that bundle is already loaded. RequestBundle
 * starts each download and RecieveBundle files the result; the two share the mCurrent fields, and
 * the coroutine waits until mCurrentProgress is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarnageAssetBundleManager : Singleton<CarnageAssetBundleManager>
{
    /// <summary>
    /// Bundles queued by DownloadInitialBundles. Their zero CRC and build values are not used for
    /// downloading: the coroutine takes the CRC, and RequestBundle the build version, from the
    /// downloaded version list.
    /// </summary>
    public readonly BundleInfo[] InitialBundles = new[]
                                                      {
                                                          new BundleInfo("PrefabBundle01", BundleInfo.Type.PREFAB, 0, 0),
                                                          new BundleInfo("LevelPrefabs", BundleInfo.Type.PREFAB, 0, 0),
                                                          new BundleInfo("UltraMarine", BundleInfo.Type.CHARACTER, 0, 0),
                                                          new BundleInfo("BloodAngel", BundleInfo.Type.CHARACTER, 0, 0),
                                                          new BundleInfo("DarkAngel", BundleInfo.Type.CHARACTER, 0, 0),
                                                          new BundleInfo("SpaceWolf", BundleInfo.Type.CHARACTER, 0, 0),
                                                          new BundleInfo("Salamander", BundleInfo.Type.CHARACTER, 0, 0),
                                                          new BundleInfo("SisterOfBattle", BundleInfo.Type.CHARACTER, 0, 0),
                                                          new BundleInfo("MusicLevelResults", BundleInfo.Type.PREFAB, 0, 0),
                                                          new BundleInfo("MusicLevels", BundleInfo.Type.PREFAB, 0, 0),
                                                          new BundleInfo("MusicWarBoss", BundleInfo.Type.PREFAB, 0, 0),
                                                          new BundleInfo("CampaignMaps", BundleInfo.Type.PREFAB, 0, 0),
                                                          new BundleInfo("IndustrialCity_Level01", BundleInfo.Type.LEVEL, 0, 0),
                                                          new BundleInfo("IndustrialCity_Minor_001", BundleInfo.Type.LEVEL, 0, 0),
                                                          new BundleInfo("IndustrialCity_Minor_002", BundleInfo.Type.LEVEL, 0, 0),
                                                      };

    /// <summary>
    /// Names of loaded bundles, one list per BundleInfo.Type, indexed by the enum's numeric value;
    /// RecieveBundle adds each name only once.
    /// </summary>
    private List<string>[] mBundleNames;
    /// <summary>
    /// Loaded bundles keyed by their version-list name; GetBundleDictionaryForType picks one of
    /// these three by type.
    /// </summary>
    private Dictionary<string, AssetBundle> mCharacterBundles;
    private Dictionary<string, AssetBundle> mPrefabBundles;
    private Dictionary<string, AssetBundle> mLevelBundles;
    /// <summary>
    /// Maps an asset name, as written in a bundle's manifest, to the name of the bundle that holds
    /// it; only prefab and character bundles fill it.
    /// </summary>
    private Dictionary<string, string> mBundleManifest;

    private Queue<BundleInfo> mBundleQueue;

    /// <summary>
    /// Status of the request in flight, either the version list or a bundle. RecieveBundle sets it
    /// to null after a successful bundle, and DownloadCoroutine waits for that.
    /// </summary>
    private WWWCallHelper.ProgressStatus mCurrentProgress;

    /// <summary>
    /// State of the single download in progress, written by DownloadCoroutine and RequestBundle and
    /// read back in RecieveBundle; only one bundle is fetched at a time.
    /// </summary>
    private string mCurrentDownload;
    private uint mCurrentCRC;
    private BundleInfo.Type mCurrentType;
    private int mCurrentAttempts;

    /// <summary>
    /// Base URL set by SetRemoteBundlePath; every request is this plus a file name from
    /// GetBundleName.
    /// </summary>
    private string mAssetBundlePath;
    private string mUnityVersion;

    private bool mVersionManifestDownloaded;
    /// <summary>
    /// True while DownloadCoroutine runs; it keeps a second coroutine from starting over the same
    /// queue.
    /// </summary>
    private bool mDownloadCoroutineActive;
    private bool mInitialDownloadComplete;

    /// <summary>
    /// Version list keyed by bundle name; null until OnRecievedVersions succeeds, so name lookups
    /// must wait for Ready.
    /// </summary>
    private Dictionary<string, BundleInfo> mBundleVersions;

    // Call back Helpers
    private static WWWCallHelper.CallResponse cxn; 

    public CarnageAssetBundleManager()
    {
        mDownloadCoroutineActive = false;
        mBundleQueue = new Queue<BundleInfo>();
        mVersionManifestDownloaded = false;
        mInitialDownloadComplete = false;

        mCharacterBundles = new Dictionary<string, AssetBundle>();
        mPrefabBundles = new Dictionary<string, AssetBundle>();
        mLevelBundles = new Dictionary<string, AssetBundle>();
        mBundleManifest = new Dictionary<string, string>();
        // One list per bundle type, three in all, matching the three dictionaries.
        mBundleNames = new List<string>[3];
        for (int i = 0; i < mBundleNames.Length; i++)
        {
            mBundleNames[i] = new List<string>();
        }
    }
    
    public int PendingDownloads
    {
        get
        {
            return mBundleQueue.Count;
        }
    }

    public float CurrentProgress
    {
        get
        {
            if (mCurrentProgress == null)
            {
                return 0.0f;
            }

            return mCurrentProgress.progress;
        }
    }

    public bool DownloadsComplete
    {
        get
        {
            // The last bundle is dequeued before its download ends, so a running coroutine keeps
            // this false even while the queue is already empty.
            return mVersionManifestDownloaded && (mBundleQueue.Count == 0) && !mDownloadCoroutineActive;
        }
    }

    public bool Ready
    {
        get
        {
            // Means only that the version list has arrived, not that any bundle is loaded.
            return mVersionManifestDownloaded;
        }
    }

    public string Error
    {
        get
        {
            if (mCurrentProgress == null)
            {
                return null;
            }
            return mCurrentProgress.error;
        }
    }

    public bool InitialDownloadComplete
    { 
        get 
        { 
            return mInitialDownloadComplete; 
        } 
    }

    /// <summary>
    /// Returns the server login-time version as text, not the version of any bundle.
    /// </summary>
    [ObsoleteAttribute("AssetBundleVersion is deprecated, you need to look up the CL of the particular bundle that you're interested in, or infer from the server CL#")]
    public string AssetBundleVersion { get { return CarnageOnlineManager.Instance.ServerLoginTimeVersion.ToString(); } }

    public void Initialize()
    {
        // Order matters: the remote path must be set before GetVersions, which builds its URL from
        // it.
        mUnityVersion = Application.unityVersion;

        SetRemoteBundlePath();

        GetVersions();
    }

    public void DownloadInitialBundles()
    {
        // Runs once, because the flag is set before queuing. A coroutine that is already running
        // picks up the new entries, since it loops until the queue is empty.
        if (!mInitialDownloadComplete)
        {
            mInitialDownloadComplete = true;

            foreach (var initialBundle in InitialBundles)
            {
                mBundleQueue.Enqueue(initialBundle);
            }

            if (!mDownloadCoroutineActive)
            {
                StartCoroutine(DownloadCoroutine());
            }
        }
    }

    /// <summary>
    /// Queues a bundle by loose name without starting a download; DownloadQueued does that. Names
    /// missing from the version list are ignored, and bundles that are already loaded or already
    /// queued are not added again.
    /// </summary>
    public void EnqueueAssetBundle(string name, BundleInfo.Type type)
    {
        var assetBundleName = GetMatchingBundleName(name);
        if (assetBundleName != null)
        {
            BundleInfo assetBundle = new BundleInfo(assetBundleName, type, 0, 0);

            if (!HasBundle(assetBundleName, type) && !mBundleQueue.Contains(assetBundle))
            {
                mBundleQueue.Enqueue(assetBundle);
            }
        }
    }

    public void DownloadQueued()
    {
        // Does nothing while a coroutine runs, since that coroutine also drains entries added
        // after it started.
        if (!mDownloadCoroutineActive && (mBundleQueue.Count > 0))
        {
            StartCoroutine(DownloadCoroutine());
        }
    }

    public bool IsBundle(string name)
    {
        return null != GetMatchingBundleName(name);
    }

    public bool HasBundle(string name, BundleInfo.Type type)
    {
        // Resolves the loose name first, so if the version list holds UltraMarine,
        // HasBundle("ultramarine", CHARACTER) is true once that bundle is loaded.
        var allBundles = GetBundleDictionaryForType(type);
        string bundleName = GetMatchingBundleName(name);
        if (bundleName != null)
        {
            return allBundles.ContainsKey(bundleName);
        }
        return false;
    }

    public List<string> GetBundleNamesByType(BundleInfo.Type type)
    {
        // Returns the live list, so callers see later additions and can change it.
        return mBundleNames[(int)type];
    }

    public Dictionary<string, AssetBundle> GetAllByType(BundleInfo.Type type)
    {
        return GetBundleDictionaryForType(type);
    }

    /// <summary>
    /// This will take a case insensitive matching bundle name 
    /// if no match it will return null,
    ///  a string of the matching bundle if a match
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public string GetMatchingBundleName(string name)
    {
        // An exact key wins. mBundleVersions must already be set here, so call this only once
        // Ready is true.
        if (mBundleVersions.ContainsKey(name))
        {
            return name;
        }

        // Otherwise the first key that contains name, ignoring case, is returned: "minor_001"
        // finds IndustrialCity_Minor_001. When several keys contain name, the one returned depends
        // on dictionary enumeration order, and an empty name matches the first key.
        foreach (string key in mBundleVersions.Keys)
        {
            if (key.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return key;
            }
        }

        return null;
    }

    private Dictionary<string, AssetBundle> GetBundleDictionaryForType(BundleInfo.Type type)
    {
        // Returns the shared field itself, so changes a caller makes alter the manager's own
        // state.
        Dictionary<string, AssetBundle> allDictionary = null;

        switch (type)
        {
            case BundleInfo.Type.PREFAB:
                allDictionary = mPrefabBundles;
                break;
            case BundleInfo.Type.LEVEL:
                allDictionary = mLevelBundles;
                break;
            case BundleInfo.Type.CHARACTER:
                allDictionary = mCharacterBundles;
                break;
        }

        return allDictionary;
    }

    /// <summary>
    /// Unloads all asset bundles uneeded for the next asset.
    /// </summary>
    /// <param name="assetInUse"></param>
    public void UnloadUneededAssets(string assetInUse, BundleInfo.Type assetType)
    {
        Dictionary<string, AssetBundle> allDictionary = GetBundleDictionaryForType(assetType);
        AssetBundle assetBundle = null;

        // The name is resolved once, and only the bundle stored under exactly that key survives.
        var matchingBundle = GetMatchingBundleName(assetInUse);
        foreach (KeyValuePair<string, AssetBundle> bundle in allDictionary)
        {
            if (bundle.Key == matchingBundle)
            {
                assetBundle = bundle.Value;
            }
            else
            {
                // Unload(false) frees the bundle data but leaves objects already loaded from it
                // alive.
                bundle.Value.Unload(false);
            }
        }

        // The dictionary is rebuilt rather than edited inside the loop, because removing entries
        // while enumerating a Dictionary throws.
        allDictionary.Clear();

        if (null != assetBundle)
        {
            allDictionary.Add(matchingBundle, assetBundle);
        }
    }

    /// <summary>
    /// Unloads all asset bundles uneeded for the next asset.
    /// </summary>
    /// <param name="assetsInUse"></param>
    public void UnloadUneededAssets(List<string> assetsInUse, BundleInfo.Type assetType)
    {
        Dictionary<string, AssetBundle> allDictionary = GetBundleDictionaryForType(assetType);
        Dictionary<string, AssetBundle> toKeepDictionary = new Dictionary<string, AssetBundle>();

        // Rewrites the caller's list in place, replacing each resolvable name with its full bundle
        // name; names that do not resolve stay as given and match nothing unless they equal a key.
        for (int i = 0; i < assetsInUse.Count; i++)
        {
            var matchingBundle = GetMatchingBundleName(assetsInUse[i]);
            if (matchingBundle != null)
            {
                assetsInUse[i] = matchingBundle;
            }
        }

        foreach (KeyValuePair<string, AssetBundle> bundle in allDictionary)
        {
            if (assetsInUse.Contains(bundle.Key))
            {
                toKeepDictionary.Add(bundle.Key, bundle.Value);
            }
            else
            {
                bundle.Value.Unload(false);
            }
        }

        allDictionary.Clear();

        foreach (KeyValuePair<string,AssetBundle> keep in toKeepDictionary)
        {
            allDictionary.Add(keep.Key, keep.Value);
        }
    }

    public void UnloadUneededAssets(BundleInfo.Type assetType, bool unloadAllLoadedObjects)
    {
        // Unloads and forgets every bundle of one type; true also destroys the objects loaded from
        // them.
        Dictionary<string, AssetBundle> allDictionary = GetBundleDictionaryForType(assetType);

        foreach (KeyValuePair<string, AssetBundle> bundle in allDictionary)
        {
            bundle.Value.Unload(unloadAllLoadedObjects);
        }

        allDictionary.Clear();
    }

    public void UnloadEverything()
    {
        // Casts 0, 1 and 2 to BundleInfo.Type to visit all three dictionaries and destroy loaded
        // objects; ReleaseAssetBundles does the same but keeps those objects.
        for (int i = 0; i < 3; i++)
        {
            UnloadUneededAssets((BundleInfo.Type)i, true);
        }
    }

    public void ReleaseAssetBundles()
    {
        for (int i = 0; i < 3; i++)
        {
            UnloadUneededAssets((BundleInfo.Type)i, false);
        }
    }

    public static string GetSceneNameFromAssetPath(string path)
    {
        string name = StripPathsFromName(path);
        return name;
    }

    public static string StripPathsFromName(string assetName)
    {
        // Keeps the text after the last slash, so "Levels/Town/Town.unity" gives "Town.unity"; a
        // name without a slash comes back unchanged.
        if (assetName.Contains("/"))
        {
            assetName = assetName.Substring(assetName.LastIndexOf('/') + 1);
        }

        return assetName;
    }

    public static string GetBundledAssetName(string name, string path)
    {
        // Builds the manifest key: name is joined to path with "^", slashes become "^", and the
        // result is lowercased. Name "Sword" with path "Weapons/Melee" gives "Weapons/Melee^Sword"
        // and then "weapons^melee^sword"; with path "Weapons/" it gives "weapons^sword".
        if (!path.EndsWith("/"))
        {
            path = path + "^";
        }
        path = (path + name).Replace("/", "^");
        return path.ToLower();
    }

    public AssetBundle GetLevelBundle(string bundle)
    {
        string assetName = GetMatchingBundleName(bundle);
        if ((assetName != null) && (mLevelBundles.ContainsKey(assetName)))
        {
            return mLevelBundles[assetName];
        }

        return null;
    }

    public AssetBundle GetResourceBundle(string bundle)
    {
        // Looks in prefab bundles before character bundles; level bundles are reached only through
        // GetLevelBundle.
        string assetName = GetMatchingBundleName(bundle);
        if ((assetName != null) && (mPrefabBundles.ContainsKey(assetName)))
        {
            return mPrefabBundles[assetName];
        }
        if ((assetName != null) && (mCharacterBundles.ContainsKey(assetName)))
        {
            return mCharacterBundles[assetName];
        }

        return null;
    }

    public AssetBundle GetBundleWithAsset(string asset)
    {
        // Needs the exact manifest key, with no loose matching; GetFromBundle builds that key from
        // a name and a path.
        if (mBundleManifest.ContainsKey(asset))
        {
            string bundleName = mBundleManifest[asset];
            if (mPrefabBundles.ContainsKey(bundleName))
            {
                return mPrefabBundles[bundleName];
            }
            if (mCharacterBundles.ContainsKey(bundleName))
            {
                return mCharacterBundles[bundleName];
            }
        }
        return null;
    }

    public UnityEngine.Object GetFromBundle(string assetName, string assetPath)
    {
        // Returns null when no loaded prefab or character bundle lists the asset.
        string name = GetBundledAssetName(assetName, assetPath);
        UnityEngine.Object theAsset = null;
        AssetBundle bundle = GetBundleWithAsset(name);
        if (null != bundle)
        {
            theAsset = bundle.LoadAsset(name);
        }
        return theAsset;
    }

    public static string GetBundleName(string filename, uint buildCL, string filetype)
    {
        // On Android, ("Versions", 1234, "json") gives "android_Versions_1234.json".
        return string.Format("{0}_{1}_{2}.{3}", GetPlatformName(), filename, buildCL, filetype);
    }

    public static string GetPlatformName()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return "android";
            case RuntimePlatform.IPhonePlayer:
                return "iphone";
        }

        // Every platform other than Android and iPhone uses "pc".
        return "pc";
    }

    public static Dictionary<string, BundleInfo> ParseVersions(string text)
    {
        object deserializedJson = JsonFx.Json.JsonReader.Deserialize(text);
        return ParseVersions(deserializedJson);
    }

    /// <summary>
    /// Expects an object of objects, each with mName, mType (a BundleInfo.Type name), mCrC and
    /// mBuildVersion; any other input yields an empty list.
    /// </summary>
    public static Dictionary<string, BundleInfo> ParseVersions(object deserializedJson)
    {
        Dictionary<string, BundleInfo> versions = new Dictionary<string, BundleInfo>();
        if ((null != deserializedJson) && (deserializedJson is Dictionary<string, object>))
        {
            Dictionary<string, object> dict = deserializedJson as Dictionary<string, object>;
            // Entries are keyed by their mName field, not by the outer key.
            foreach (string name in dict.Keys)
            {
                Dictionary<string, object> json = dict[name] as Dictionary<string, object>;
                // A malformed entry, an entry that is not an object, or a duplicate mName throws
                // inside the try; it is logged and skipped so the rest still load.
                try
                {
                    BundleInfo info = new BundleInfo(Convert.ToString(json["mName"]),
                                                         (BundleInfo.Type)Enum.Parse(typeof(BundleInfo.Type), json["mType"] as String),
                                                         Convert.ToUInt32(json["mCrC"]),
                                                         Convert.ToUInt32(json["mBuildVersion"])
                                                        );
                    versions.Add(info.mName, info);
                }
                catch
                {
                    GARLETORDebug.LogError("[CarnageAssetBundleManager]: Can't parse versions");
                }
            }
        }

        return versions;
    }

    private void ParseAndApplyManifest(string bundle, string manifestText)
    {
        // Splitting on both '\n' and '\r' leaves an empty piece between each "\r\n" pair, and
        // those pieces are skipped. Each other line is an asset name mapped to this bundle,
        // replacing any earlier mapping to another bundle.
        string[] lines = manifestText.Split('\n', '\r');

        foreach (string line in lines)
        {
            if (!String.IsNullOrEmpty(line))
            {
                mBundleManifest[line] = bundle;
            }
        }
    }

    private void SetLocalBundlePath()
    {
    }

    private void SetRemoteBundlePath()
    {
        // An environment variable overrides the base URL; otherwise the build's environment picks
        // the dev or the prod base.
        string cdnUrl = System.Environment.GetEnvironmentVariable("GAME_CDN_URL");
        if (!string.IsNullOrEmpty(cdnUrl))
        {
            mAssetBundlePath = cdnUrl;
        }
        else if (online.client.bootstrap.EnvironmentTypes.ForThisBuild != online.client.bootstrap.EnvironmentType.Prod)
        {
            // dev url
            mAssetBundlePath = "https://cdn-dev.example/assetbundles/15/";
        }
        else
        {
            // prod url
            mAssetBundlePath = "https://cdn.example/assetbundles/15/";
        }

        // Appends the engine folder and platform folder to whichever base was chosen, giving for
        // example base + "5.3/android/".
        mAssetBundlePath = mAssetBundlePath + "5.3/" + GetPlatformName() + "/";
    }

    private void GetVersions()
    {
        // get Online CL to use as asset bundle version.
        uint assetBundleVersion = CarnageOnlineManager.Instance.AssetBundleVersion;
        // The version file name comes from GetBundleName, so it carries the platform prefix and
        // the online asset-bundle version number.
        mCurrentProgress = WWWCallHelper.Instance.Call(mAssetBundlePath + GetBundleName("Versions", assetBundleVersion, "json"), OnRecievedVersions);
    }

    private void OnRecievedVersions(object response, int error)
    {
        // The response goes straight to the object overload of ParseVersions, so it must already
        // be deserialized. Any nonzero error sends the request again at once.
        if (error == 0)
        {
            mBundleVersions = ParseVersions(response);
            mVersionManifestDownloaded = true;
        }
        else
        {
            GetVersions();
        }
    }

    IEnumerator DownloadCoroutine()
    {
        // Polls once a second until the version list is in, then drains the queue. Each bundle's
        // saved CRC, or 0 when none is saved, is compared to the remote one, and names absent from
        // the version list are dropped.
        Singleton<CarnageAssetBundleManager>.Instance.mDownloadCoroutineActive = true;
        while (!mVersionManifestDownloaded)
        {
            yield return new WaitForSeconds(1.0f);
        }

        while (mBundleQueue.Count > 0)
        {
            var bundle = mBundleQueue.Dequeue();
            uint localCrC = 0;
            if (Singleton<GameManager>.Instance.SavedData.CampaignData.assetBundleVersions.ContainsKey(bundle.mName))
            {
                localCrC = Singleton<GameManager>.Instance.SavedData.CampaignData.assetBundleVersions[bundle.mName];
            }

            if (!Singleton<CarnageAssetBundleManager>.Instance.mBundleVersions.ContainsKey(bundle.mName))
            {
                continue;
            }
            // remoteCrC also goes to RequestBundle, and on success it is saved as this bundle's
            // local CRC.
            var remoteCrC = Singleton<CarnageAssetBundleManager>.Instance.mBundleVersions[bundle.mName].mCrC;

            // If the CRCs are the same, we already have the latest version.
            if ((localCrC == remoteCrC) && Singleton<CarnageAssetBundleManager>.Instance.HasBundle(bundle.mName, bundle.mType))
            {
                // A bundle is skipped only when its CRC matches and it is loaded now. Saved CRCs
                // last across runs but loaded bundles do not, so after a restart even a matching
                // bundle is downloaded again.
                continue;
            }

            mCurrentDownload = bundle.mName;
            // Attempts restart at zero here; RequestBundle adds one for each request, including
            // each retry from RecieveBundle.
            mCurrentAttempts = 0;
            mCurrentType = bundle.mType;

            RequestBundle(mCurrentDownload, remoteCrC);


            // RecieveBundle clears mCurrentProgress on success; a failed request with no bundle is
            // replaced by a fresh one, so this loop keeps waiting.
            while (mCurrentProgress != null)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();
        }

        // Stores the CRCs that RecieveBundle recorded, once the whole queue is done.
        Singleton<GameManager>.Instance.SavedData.SaveCampaignData();

        Singleton<CarnageAssetBundleManager>.Instance.mDownloadCoroutineActive = false;
    }

    public static string HackBundleName(string inputBundleName)
    {
        if (inputBundleName.Contains("IndustrialCity"))
        {
            return inputBundleName.ToLower();
        }

        if (inputBundleName.Contains("Ejundir"))
        {
            return inputBundleName.ToLower();
        }

        if (inputBundleName.Contains("IceLevels"))
        {
            return inputBundleName.ToLower();
        }

        return inputBundleName;
    }
    
    public static void RequestBundle(string bundleName, uint crc)
    {
        // Throws KeyNotFoundException if bundleName is not in the version list; the coroutine
        // drops such names before calling.
        string lowerCaseBundle = bundleName;

        Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload = lowerCaseBundle;
        Singleton<CarnageAssetBundleManager>.Instance.mCurrentCRC = crc;

        Singleton<CarnageAssetBundleManager>.Instance.mCurrentAttempts += 1;

        // The URL is the base path plus a name such as "android_UltraMarine_77.unity3d", built
        // with the bundle's build version from the version list.
        Singleton<CarnageAssetBundleManager>.Instance.mCurrentProgress =
                    WWWCallHelper.Instance.Call(Singleton<CarnageAssetBundleManager>.Instance.mAssetBundlePath +
                                                GetBundleName(lowerCaseBundle, Singleton<CarnageAssetBundleManager>.Instance.mBundleVersions[bundleName].mBuildVersion, "unity3d"),
                                                RecieveBundle, 
                                                1,
                                                crc);
    }

    public static void RecieveBundle(object response, int error)
    {
        // Reads the downloaded bundle from the "AssetBundle" entry of the response and files it
        // under the mCurrent fields that RequestBundle set.
        Dictionary<string, object> data = response as Dictionary<string, object>;
        AssetBundle bundle = null;
        if ((null != data) && data.ContainsKey("AssetBundle"))
        {
            bundle = data["AssetBundle"] as AssetBundle;
        }

        if (error == 0)
        {
            // Records the CRC first, so SaveCampaignData at the end of the coroutine stores it.
            Singleton<GameManager>.Instance.SavedData.CampaignData.SetSceneAssetBundleVersion(Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload,
                                                                                              Singleton<CarnageAssetBundleManager>.Instance.mCurrentCRC);

            Dictionary<string, AssetBundle> bundles = Singleton<CarnageAssetBundleManager>.Instance.GetBundleDictionaryForType(Singleton<CarnageAssetBundleManager>.Instance.mCurrentType);

            // The indexer replaces any bundle already stored under this name.
            bundles[Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload] = bundle;
            bundles[Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload].name = Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload;

            if (Singleton<CarnageAssetBundleManager>.Instance.mCurrentType != BundleInfo.Type.LEVEL)
            {
                // Prefab and character bundles carry a TextAsset named "Manifest-" plus the bundle
                // name, and its lines feed mBundleManifest; level bundles are not read for one.
                TextAsset manifest = bundle.LoadAsset("Manifest-" + Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload) as TextAsset;
                Singleton<CarnageAssetBundleManager>.Instance.ParseAndApplyManifest(Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload, manifest.text);
            }
            if (!Singleton<CarnageAssetBundleManager>.Instance.mBundleNames[(int)Singleton<CarnageAssetBundleManager>.Instance.mCurrentType].Contains(Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload))
            {
                Singleton<CarnageAssetBundleManager>.Instance.mBundleNames[(int)Singleton<CarnageAssetBundleManager>.Instance.mCurrentType].Add(Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload);
            }

            // Clearing this lets DownloadCoroutine move on to the next bundle.
            Singleton<CarnageAssetBundleManager>.Instance.mCurrentProgress = null;
        }
        else
        {
            GARLETORDebug.LogError(string.Format("[CarnageAssetBundleManager]: Error Downloading '{0}' (id:'{1}') Message:\n{2}"
                                            , Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload
                                            , GetBundleName(Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload, Singleton<CarnageAssetBundleManager>.Instance.mBundleVersions[Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload].mBuildVersion, ".unity3d")
                                            , Singleton<CarnageAssetBundleManager>.Instance.mCurrentProgress.error));

            if (bundle == null)
            {
                // With no bundle in the response, the request is sent again with the same name and
                // CRC.
                RequestBundle(Singleton<CarnageAssetBundleManager>.Instance.mCurrentDownload, Singleton<CarnageAssetBundleManager>.Instance.mCurrentCRC);
            }
            else
            {
                // Progress is cleared before the throw, so DownloadCoroutine is not left waiting
                // on it.
                string bundleError = Singleton<CarnageAssetBundleManager>.Instance.mCurrentProgress.error;
                Singleton<CarnageAssetBundleManager>.Instance.mCurrentProgress = null;
                throw new System.Exception("Attempt to download bundle suceeded but the version is mismatched, or invalid data is in the bundle. Aborting. \n Data \n'" + bundleError + "'");
            }
        }
        
    }
}
