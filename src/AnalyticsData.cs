/*
 * Holds per-player analytics counters: a session count, attempts and successes per level, and
 * play, creation and success counts per fireteam. ImportSavedData and ExportSavedData pass
 * SavedData to PersistenceManager, using the manager's path plus FILENAME, and drop any exception
 * either call throws. On load, SavedData.OnLoadPersistentData receives a string-keyed dictionary,
 * parses each counter section's text keys back to int or long, and merges the entries into the
 * in-memory dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalviNia;

public class AnalyticsData
{
    /// <summary>
    /// Joined to GetPath() by plain string concatenation, with nothing added between them.
    /// </summary>
    public static string FILENAME = "CarnAnalytics.dat";
    public class SavedData : TalviNia.PersistenceManager.IPersistentDataObject
    {
        public int sessionCount;
        public Dictionary<int, int> levelAttemptCount = new Dictionary<int, int>();
        public Dictionary<int, int> levelSuccessCount = new Dictionary<int, int>();

        public Dictionary<long, int> fireteamPlayed = new Dictionary<long, int>();
        public Dictionary<long, int> fireteamCreated = new Dictionary<long, int>();
        public Dictionary<long, int> fireteamSucceeded = new Dictionary<long, int>();

        /// <summary>
        /// Data that is not a Dictionary&lt;string, object&gt; is ignored, and version is not read.
        /// A missing section leaves that dictionary unchanged.
        /// </summary>
        public void OnLoadPersistentData(object data, int version)
        {
            Dictionary<string, object> values = data as Dictionary<string, object>;
            if (values != null)
            {
                // If a section is not a string-keyed dictionary, the cast gives null and
                // ToDictionary throws; a non-numeric key makes int.Parse throw.
                if (values.ContainsKey("levelAttemptCount"))
                {
                    // Keys are saved as text, and each section reads them back as its key type.
                    Dictionary<int, object> attempts = (values["levelAttemptCount"] as Dictionary<string, object>).ToDictionary(kvp => int.Parse(kvp.Key), kvp => kvp.Value);
                    foreach (KeyValuePair<int, object> kvp in attempts)
                    {
                        // Keys already in memory keep their value: with {3: 2} in memory and {3:
                        // 5, 4: 1} stored, the result is {3: 2, 4: 1}.
                        if (!levelAttemptCount.ContainsKey(kvp.Key))
                        {
                            // Convert.ToInt32 accepts whichever numeric type the decoder boxed,
                            // such as a long or a double.
                            levelAttemptCount.Add(kvp.Key, Convert.ToInt32(kvp.Value));
                        }
                    }
                }
                if (values.ContainsKey("levelSuccessCount"))
                {
                    Dictionary<int, object> successes = (values["levelSuccessCount"] as Dictionary<string, object>).ToDictionary(kvp => int.Parse(kvp.Key), kvp => kvp.Value);
                    foreach (KeyValuePair<int, object> kvp in successes)
                    {
                        if (!levelSuccessCount.ContainsKey(kvp.Key))
                        {
                            levelSuccessCount.Add(kvp.Key, Convert.ToInt32(kvp.Value));
                        }
                    }
                }
                if (values.ContainsKey("fireteamPlayed"))
                {
                    Dictionary<long, object> played = (values["fireteamPlayed"] as Dictionary<string, object>).ToDictionary(kvp => long.Parse(kvp.Key), kvp => kvp.Value);
                    foreach (KeyValuePair<long, object> kvp in played)
                    {
                        if (!fireteamPlayed.ContainsKey(kvp.Key))
                        {
                            fireteamPlayed.Add(kvp.Key, Convert.ToInt32(kvp.Value));
                        }
                    }
                }
                if (values.ContainsKey("fireteamCreated"))
                {
                    Dictionary<long, object> created = (values["fireteamCreated"] as Dictionary<string, object>).ToDictionary(kvp => long.Parse(kvp.Key), kvp => kvp.Value);
                    foreach (KeyValuePair<long, object> kvp in created)
                    {
                        if (!fireteamCreated.ContainsKey(kvp.Key))
                        {
                            fireteamCreated.Add(kvp.Key, Convert.ToInt32(kvp.Value));
                        }
                    }
                }
                if (values.ContainsKey("fireteamSucceeded"))
                {
                    Dictionary<long, object> succeeded = (values["fireteamSucceeded"] as Dictionary<string, object>).ToDictionary(kvp => long.Parse(kvp.Key), kvp => kvp.Value);
                    foreach (KeyValuePair<long, object> kvp in succeeded)
                    {
                        if (!fireteamSucceeded.ContainsKey(kvp.Key))
                        {
                            fireteamSucceeded.Add(kvp.Key, Convert.ToInt32(kvp.Value));
                        }
                    }
                }

                if (values.ContainsKey("sessionCount"))
                {
                    // Unlike the dictionaries, which are merged, the session count is replaced by
                    // the stored value.
                    sessionCount = Convert.ToInt32(values["sessionCount"]);
                }
            }
        }
    }

    private PersistenceManager m_persistanceManager;
    public SavedData savedData = new SavedData();
    
    public AnalyticsData()
    {
        // Taken once here, so PersistenceManager.Instance must be available when this object is
        // constructed.
        m_persistanceManager = PersistenceManager.Instance;
    }

    /// <summary>
    /// Any exception is swallowed, so callers cannot tell a failed load from a successful one.
    /// </summary>
    public void ImportSavedData()
    {
        try
        {
            m_persistanceManager.LoadObject(m_persistanceManager.GetPath() + FILENAME, savedData);
        }
        catch
        {
        }
    }

    public void ExportSavedData()
    {
        try
        {
            m_persistanceManager.SaveObject(m_persistanceManager.GetPath() + FILENAME, savedData);
        }
        catch
        {
        }
    }
}
