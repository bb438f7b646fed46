/*
 * Holds companion selections per level key, plus the time they were saved. OnLoadPersistentData
 * walks a stored string-keyed dictionary, parses SavedDateTime and builds one
 * CompanionFriendsSelections for each level entry.
 */
using System;
using System.Collections.Generic;
using static TalviNia.PersistenceManager;

public class PersistentCompanionFriendsSelection : IPersistentDataObject
{
    public DateTime SavedDateTime = DateTime.Now;

    public Dictionary<string, CompanionFriendsSelections> LevelCompanionFriendsSelections;
    public PersistentCompanionFriendsSelection()
    {
        LevelCompanionFriendsSelections = new Dictionary<string, CompanionFriendsSelections>();
    }

    public void OnLoadPersistentData(object data, int version)
    {
        Dictionary<string, object> storedData = data as Dictionary<string, object>;
        // Unknown keys are ignored, and a missing key leaves its field as constructed, so
        // SavedDateTime then keeps the creation time.
        foreach(KeyValuePair<string, object> pair in storedData)
        {
            if (pair.Key == "SavedDateTime")
            {
                SavedDateTime = DateTime.Parse((string)pair.Value);
                continue;
            }
            if (pair.Key == "LevelCompanionFriendsSelections")
            {
                Dictionary<string, object> LevelCompanionFriendsSelectionsStoredDatas = pair.Value as Dictionary<string, object>;
                foreach (string levelKey in LevelCompanionFriendsSelectionsStoredDatas.Keys)
                {
                    Dictionary<string, object> ccfStoredDatas = LevelCompanionFriendsSelectionsStoredDatas[levelKey] as Dictionary<string, object>;


                    // Add throws when the level key is already present, so loading into an object
                    // that already holds levels fails on any repeated key.
                    LevelCompanionFriendsSelections.Add(levelKey, new CompanionFriendsSelections(ccfStoredDatas));
                }
                continue;
            }
        }

    }
}
