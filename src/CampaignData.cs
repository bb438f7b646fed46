/*
 * Holds campaign state saved to CampaignProgress.dat: the player's last beaten map, friends'
 * progress by social id, asset bundle version numbers and cached reward lists per RewardSource.
 * OnLoadPersistentData rebuilds these fields from a deserialized dictionary of plain objects and
 * rejects data without a versionNumber key. The setters mark the object dirty when they change
 * data. AttemptSave writes only while it is dirty, then clears the flag.
 */
using System.Collections.Generic;

public class CampaignData : TalviNia.PersistenceManager.IPersistentDataObject {

    /// <summary>
    /// The field initializer sets the version to 1.0 first, then this body overwrites it with
    /// DataObjectVersions.CampaignDataVersion.
    /// </summary>
    public CampaignData() : base() {
        versionNumber = DataObjectVersions.CampaignDataVersion;
    }

    public int myCampaignProgress; //integer representing last map beaten
    /// <summary>
    /// The ordinal comparer matches social ids by exact characters, so ids differing only in case
    /// are separate entries.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, int> friendCampaignProgress = new System.Collections.Generic.Dictionary<string, int>(System.StringComparer.Ordinal); //dictionary for storing friend campaign progress; key is socialID, and value is the campaign progress
    
    //used for saving and loading
    public System.Collections.Generic.Dictionary<string, uint> assetBundleVersions = new System.Collections.Generic.Dictionary<string, uint>(System.StringComparer.Ordinal);
    
    /// <summary>
    /// Map the name of a reward source to its cached list of rewards
    /// </summary>
    public System.Collections.Generic.Dictionary<RewardSource, List<Reward>> rewardCache = new System.Collections.Generic.Dictionary<RewardSource, List<Reward>>();

    /// <summary>
    /// Set by SetFriendData and SetSceneAssetBundleVersion and cleared by AttemptSave; loading
    /// never touches it.
    /// </summary>
    public bool dirty;

	public float versionNumber = 1.0f;

    
    //Deserialize
	public void OnLoadPersistentData(object data, int version) {
        // Input that isn't a string-keyed object dictionary is skipped, leaving every field
        // unchanged.
        System.Collections.Generic.Dictionary<string, object> deserializedDict = data as System.Collections.Generic.Dictionary<string, object>;
        if (deserializedDict != null) {
            // verify this is not the old format
            if (deserializedDict.ContainsKey("versionNumber") == false) {
                // Data lacking the key counts as the old format, and the exception reports its
                // version as -1.
                throw new TalviNia.PersistenceManager.OldVersionException(-1f, DataObjectVersions.CampaignDataVersion);
            }

            // load progress for center player
            object myProgress = null;
            // A stored null gives 0. The key itself must exist, since the indexer throws on a
            // missing key.
            myCampaignProgress = (myProgress = deserializedDict["myCampaignProgress"]) != null ? System.Convert.ToInt32(myProgress) : 0;
            
            //load friend data
            var friendCampaignStringToProgressDict = deserializedDict["friendCampaignProgress"] as System.Collections.Generic.Dictionary<string, object>;
            // Stored friends are merged in. Each friend in the data is overwritten, and friends
            // absent from the data keep their current values.
            foreach(System.Collections.Generic.KeyValuePair<string, object> kvp in friendCampaignStringToProgressDict) {
                string friendSocialID = kvp.Key;
                int progress = System.Convert.ToInt32(kvp.Value);
                if(!friendCampaignProgress.ContainsKey(friendSocialID)) {
                    friendCampaignProgress.Add(friendSocialID, 0);
                }
                friendCampaignProgress[friendSocialID] = progress;
            }

            // load the assetbundle version numbers
            if (deserializedDict.ContainsKey("assetBundleVersions")) {
                var assetBundle = deserializedDict["assetBundleVersions"] as Dictionary<string, object>;
                foreach (var kvp in assetBundle) {
                    string key = kvp.Key;
                    assetBundleVersions[key] = System.Convert.ToUInt32(kvp.Value);
                }
            }

            // load the rewardCache
            if (deserializedDict.ContainsKey("rewardCache")) {
                var deserailizedRewardCache = deserializedDict["rewardCache"] as Dictionary<string, object>;
                if (deserailizedRewardCache == null) {
                    GARLETORDebug.LogError("RewardCache: Failed to cast the dictionary type");
                    // Returning here leaves the reward cache as it was, while the fields loaded
                    // above keep their new values.
                    return;
                }

                // Each key must name a RewardSource member; Enum.Parse throws on any other string.
                foreach (var sourceName in deserailizedRewardCache.Keys) {
                    // Parse the key into a RewardSource
                    RewardSource source = (RewardSource)System.Enum.Parse(typeof(RewardSource), sourceName);

                    // Pull each reward stored for this source
                    rewardCache[source] = new List<Reward>();
                    // A source's rewards must arrive as an object array of dictionaries with type,
                    // id and level entries. They replace any list cached for that source.
                    object[] rewards = deserailizedRewardCache[sourceName] as object[];
                    foreach (var reward in rewards) {
                        var rewardData = reward as Dictionary<string, object>;
                        Reward item = new Reward();
                        // Parse the type and store it in the table
                        item.type = (RewardType)System.Enum.Parse(typeof(RewardType), rewardData["type"].ToString());
                        // Convert.ToInt32 accepts whatever numeric type the deserializer produced
                        // for id and level.
                        item.id = System.Convert.ToInt32(rewardData["id"]);
                        item.level = System.Convert.ToInt32(rewardData["level"]);
                        rewardCache[source].Add(item);
                    }
                }

            }

        }
	}


    /// <summary>
    /// Call this after querying friend data.
    /// </summary>
    public void SetFriendData(string friendSocialID, int campaignProgress) {
        // A null dictionary, or a null or empty id, makes the call do nothing.
        if(friendCampaignProgress != null && friendSocialID != null && friendSocialID != string.Empty) {

            // A new friend is added at 0 and then set. For example, progress 5 adds 0, marks
            // dirty, then sees 0 != 5 and stores 5.
            if(!friendCampaignProgress.ContainsKey(friendSocialID)){
                friendCampaignProgress.Add(friendSocialID, 0);
                dirty = true;
            }

            // An unchanged value for an existing friend leaves dirty as it was.
            if(friendCampaignProgress[friendSocialID] != campaignProgress) {
                friendCampaignProgress[friendSocialID] = campaignProgress;
                dirty = true;
            }
        }
    }

    public void SetSceneAssetBundleVersion(string bundle, uint value) {
        // Marks dirty even when the value is unchanged, so the next AttemptSave writes.
        assetBundleVersions[bundle] = value;
        dirty = true;
    }

    public void AttemptSave()
    {
        if(dirty)
        {
            // Writes the CampaignData held in GameManager's SavedData to the persistence base path
            // plus the file name.
            TalviNia.PersistenceManager.Instance.SaveObject(TalviNia.PersistenceManager.Instance.GetPath() + "CampaignProgress.dat", Singleton<GameManager>.Instance.SavedData.CampaignData);
            // Cleared only after SaveObject returns, so an exception there leaves the flag set for
            // a later attempt.
            dirty = false;
        }
    }

}
