/*
 * Holds two unrelated pieces: a debug singleton whose inspector checkbox sends the game to the
 * character testbed scene, and a persistent data object that restores fireteam mission scores. The
 * checkbox is cleared on the frame it is seen, so each tick of it triggers one transition.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DataDebugHelper : Singleton<DataDebugHelper>
{        
    public string m_giveDebugBoostType;
    public bool m_giveAllGear;
    int m_openToTrackNum;

    [Header("Data Control - Only for Testing")]
    public bool m_gotoInventoryTestbed = false;

    public void Update()
    {
        if (m_gotoInventoryTestbed)
        {
            // Cleared before the transition so the next Update does not start it again.
            m_gotoInventoryTestbed = false;
            Singleton<GameManager>.Instance.TransitionScene("character_testbed", false);
        }
    }
}

    // Fireteam-specific local data
    public class FireteamLocalData : TalviNia.PersistenceManager.IPersistentDataObject
    {
        /// <summary>
        /// The ordinal comparer makes mission keys case-sensitive.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, int> createdMissionScores = new System.Collections.Generic.Dictionary<string, int>(System.StringComparer.Ordinal);

        public float versionNumber = 1;

        /// <summary>
        /// Merges saved scores into createdMissionScores: a saved key overwrites the current value,
        /// and keys not in the data are kept. Data that is not a dictionary is ignored.
        /// </summary>
        public void OnLoadPersistentData(object data, int version)
        {
            System.Collections.Generic.Dictionary<string, object> unpackedData = data as System.Collections.Generic.Dictionary<string, object>;

            if (unpackedData != null)
            {
                // Check to see that we have this version number. If we don't then the data is in its
                // old form, and we should let the persistence manager know.
                if (!unpackedData.ContainsKey("versionNumber"))
                {
                    throw new TalviNia.PersistenceManager.OldVersionException(-1, DataObjectVersions.FireteamDataVersion);
                }

                // Parse the mission scores. These are all just keyed by the mission identifier.
                System.Collections.Generic.Dictionary<string, object> private_team_highscore = unpackedData["createdMissionScores"] as System.Collections.Generic.Dictionary<string, object>;
                // A missing createdMissionScores key throws KeyNotFoundException, and a value that
                // is not an object leaves the variable null, so the foreach throws.
                foreach (System.Collections.Generic.KeyValuePair<string, object> keyValuePair in private_team_highscore)
                {
                    string missionKey = keyValuePair.Key;
                    int missionScore = System.Convert.ToInt32(keyValuePair.Value);

                    if (!createdMissionScores.ContainsKey(missionKey))
                    {
                        createdMissionScores.Add(missionKey, 0);
                    }
                    createdMissionScores[missionKey] = missionScore;
                }
            }
        }
    }
