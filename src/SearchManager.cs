/*
 * Keeps a regularly rebuilt table of pairwise offsets and squared distances between all objects
 * tagged Team1 or Team2. It also keeps the set of those objects whose bounds fall inside the main
 * camera frustum. Activate(true) starts two coroutines that rebuild these, and Activate(false)
 * ends their loops at the next wake and clears every table. The query methods read the source
 * object's row and filter targets by being alive, range, team string and direction. While doing so
 * they drop entries whose target is dead or has lost its team entry. Direction tests use vertical
 * thresholds from tuning data and the sign of a dot product with the source's forward axis.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static RulesSystemCallbacks;
using Rules;

public class SearchManager : Singleton<SearchManager>
{
    /// <summary>
    /// Both coroutines loop only while this is true, so clearing it stops them after their current
    /// wait.
    /// </summary>
    bool active = false;

    /// <summary>
    /// directions[a][b] is b's position minus a's, and directions[b][a] is its negation. Rows are
    /// created by BuildSearchTable together with the matching distances row.
    /// </summary>
    Dictionary<GameObject, Dictionary<GameObject, Vector3>> directions = new Dictionary<GameObject, Dictionary<GameObject, Vector3>>();
    /// <summary>
    /// Holds squared distances, equal for both orders of a pair. Queries compare them to range
    /// squared, so no square root is taken.
    /// </summary>
    Dictionary<GameObject, Dictionary<GameObject, float>> distances = new Dictionary<GameObject, Dictionary<GameObject, float>>();
    /// <summary>
    /// Team tag per object, compared with the string from SearchCallbacks.GetTagSearchString.
    /// Entries are removed by queries when a target is dead and restored by the next table pass if
    /// the object still carries a team tag.
    /// </summary>
    Dictionary<GameObject, string> objectTeam = new Dictionary<GameObject, string>();

    /// <summary>
    /// Rebuilt from the Team1 and Team2 tags at the start of every search-table pass. Items added
    /// through AddToObjectLists last only until that rebuild.
    /// </summary>
    List<GameObject> flatObjectList = new List<GameObject>();
    /// <summary>
    /// World bounds from a collider or a skinned mesh, cleared and refilled on every on-screen pass
    /// so that moved objects are measured again.
    /// </summary>
    Dictionary<GameObject, Bounds> flatBounds = new Dictionary<GameObject, Bounds>();

    /// <summary>
    /// Cleared and refilled in one step, with no yield in between, so IsObjectOnScreen always sees
    /// a complete pass.
    /// </summary>
    List<GameObject> onScreenObjects = new List<GameObject>();

    #region Setup / Destroy

    public void Initialize()
    {
    }

    /// <summary>
    /// Starts both coroutines on every call. With enable false they exit at once, because their
    /// loops test active first. The direction thresholds are reloaded from tuning data each time,
    /// and they are static, so all users share them.
    /// </summary>
    public void Activate(bool enable)
    {
        active = enable;

        StartCoroutine(BuildSearchTable());
        StartCoroutine(BuildOnScreen());

        GameTuningData data = GameTuningData.Get();
        _aboveThreshold = data.gameplayData.AboveSearchVal;
        _belowThreshold = data.gameplayData.BelowSearchVal;

        if (!active)
        {
            directions.Clear();
            distances.Clear();
            objectTeam.Clear();
            flatObjectList.Clear();
            flatBounds.Clear();
            onScreenObjects.Clear();
        }
    }
    #endregion

    #region Public API
    /// <summary>
    /// Returns a list from the ObjectList pool. Unlike removeCollection, it is not released here.
    /// If the source has no row, because it is untagged or not yet built, the list is empty.
    /// </summary>
    public RulesSystemCallbacks.ObjectList FindObjectsFilterRangeAllegianceDirection(object searchTarget, float range, string allegience = "", Rules.Direction searchDirection = Rules.Direction.CENTER)
    {
        GameObject go = searchTarget as GameObject;
        RulesSystemCallbacks.ObjectList ret = RulesSystemCallbacks.ObjectList.pool.Create();

        string searchDirectionString = string.Empty;
        // An empty allegiance means no team filter. Otherwise the allegiance becomes a team
        // string, and "ALL" accepts any team.
        if (!string.IsNullOrEmpty(allegience))
        {
            searchDirectionString = SearchCallbacks.GetTagSearchString(go, allegience);
        }

        if (distances.ContainsKey(go))
        {
            using (RulesSystemCallbacks.ObjectList removeCollection = RulesSystemCallbacks.ObjectList.pool.Create()) // a list of entries that we will remove after the chase operation
            {
                float valueSquared = range * range; // distance is the square distance which is much faster to calculate and call
                foreach (KeyValuePair<GameObject, float> entry in distances[go])
                {
                    GameObject entryGO = entry.Key;
                    ComponentAccessor ca = ComponentAccessor.GetAccessor(entryGO);
                    // Targets that are dead, or that have no team entry, go into removeCollection.
                    // They are deleted after the loop because the row cannot change while it is
                    // being enumerated.
                    if (objectTeam.ContainsKey(entryGO) && ca.combatData.IsAlive)
                    {
                        // Strictly less than range squared, so with range 5 a target at squared
                        // distance 16 (4 units) passes and one at exactly 25 does not.
                        if (entry.Value < valueSquared)
                        {
                            if (string.IsNullOrEmpty(searchDirectionString) || objectTeam[entryGO] == searchDirectionString || allegience.Equals("ALL"))
                            {
                                Dictionary<GameObject, Vector3> targetToDirection = directions[go];

                                if (CheckDirection(targetToDirection[entryGO], searchDirection, go))
                                {
                                    ret.list.Add(entryGO);
                                }
                            }
                        }
                    }
                    else
                    {
                        removeCollection.list.Add(entryGO);
                    }
                }

                // Drops the target from this source's rows and from objectTeam for every source.
                // The next table pass adds it again if it is still tagged.
                for (int i = 0; i < removeCollection.list.Count; i++)
                {
                    GameObject removeGO = (GameObject)removeCollection.list[i];
                    distances[go].Remove(removeGO);
                    directions[go].Remove(removeGO);
                    objectTeam.Remove(removeGO);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// No range limit applies: the smallest squared distance wins, and the strict comparison keeps
    /// the first of equal distances met in enumeration. Returns null if the source has no row or no
    /// target passes. Only a dead target marks an entry for removal here.
    /// </summary>
    public object FindClosestObjectFilterAllegianceDirection(object searchTarget, string allegience = "", Rules.Direction searchDirection = Rules.Direction.CENTER)
    {
        GameObject go = searchTarget as GameObject;
        object closest = null;
        float minDist = float.MaxValue;

        string searchDirectionString = string.Empty;
        if (!string.IsNullOrEmpty(allegience))
        {
            searchDirectionString = SearchCallbacks.GetTagSearchString(go, allegience);
        }

        Dictionary<GameObject, float> targetToDistanceDictionary;
        if (distances.TryGetValue(go, out targetToDistanceDictionary))
        {
            using (RulesSystemCallbacks.ObjectList removeCollection = RulesSystemCallbacks.ObjectList.pool.Create()) // a list of entries that we will remove after the chase operation
            {
                foreach (KeyValuePair<GameObject, float> entry in targetToDistanceDictionary)
                {
                    GameObject entryGO = entry.Key;
                    ComponentAccessor ca = ComponentAccessor.GetAccessor(entryGO);
                    if (ca.combatData.IsAlive)
                    {
                        if (entry.Value < minDist)
                        {
                            if (string.IsNullOrEmpty(searchDirectionString) || objectTeam[entryGO] == searchDirectionString || allegience.Equals("ALL"))
                            {
                                Dictionary<GameObject, Vector3> targetToDirection = directions[go];

                                if (CheckDirection(targetToDirection[entryGO], searchDirection, go))
                                {
                                    closest = entryGO;
                                    minDist = entry.Value;
                                }
                            }
                        }
                    }
                    else
                    {
                        removeCollection.list.Add(entryGO);
                    }
                }

                for (int i = 0; i < removeCollection.list.Count; i++)
                {
                    GameObject removeGO = (GameObject)removeCollection.list[i];
                    distances[go].Remove(removeGO);
                    directions[go].Remove(removeGO);
                    objectTeam.Remove(removeGO);
                }
            }
        }

        return closest;
    }

    /// <summary>
    /// Matches are gathered the same way as in FindObjectsFilterRangeAllegianceDirection, then cut
    /// down to numObjects.
    /// </summary>
    public RulesSystemCallbacks.ObjectList FindClosestNumObjectsFilterRangeAllegianceDirection(object searchTarget, int numObjects, float range, string allegience = "", Rules.Direction searchDirection = Rules.Direction.CENTER)
    {
        GameObject go = searchTarget as GameObject;
        Dictionary<GameObject, float> rangeCheck = new Dictionary<GameObject, float>();

        string searchDirectionString = string.Empty;
        if (!string.IsNullOrEmpty(allegience))
        {
            searchDirectionString = SearchCallbacks.GetTagSearchString(go, allegience);
        }

        if (distances.ContainsKey(go))
        {
            using (RulesSystemCallbacks.ObjectList removeCollection = RulesSystemCallbacks.ObjectList.pool.Create()) // a list of entries that we will remove after the chase operation
            {
                float valueSquared = range * range;

                foreach (KeyValuePair<GameObject, float> entry in distances[go])
                {
                    GameObject entryGO = entry.Key;
                    ComponentAccessor ca = ComponentAccessor.GetAccessor(entryGO);
                    if (objectTeam.ContainsKey(entryGO) && ca.combatData.IsAlive)
                    {
                        if (entry.Value < valueSquared)
                        {
                            if (string.IsNullOrEmpty(searchDirectionString) || objectTeam[entryGO] == searchDirectionString || allegience.Equals("ALL"))
                            {
                                Dictionary<GameObject, Vector3> targetToDirection = directions[go];

                                if (CheckDirection(targetToDirection[entryGO], searchDirection, go))
                                {
                                    rangeCheck.Add(entryGO, entry.Value);
                                }
                            }
                        }
                    }
                    else
                    {
                        removeCollection.list.Add(entryGO);
                    }
                }

                for (int i = 0; i < removeCollection.list.Count; i++)
                {
                    GameObject removeGO = (GameObject)removeCollection.list[i];
                    distances[go].Remove(removeGO);
                    directions[go].Remove(removeGO);
                    objectTeam.Remove(removeGO);
                }
            }
        }

        RulesSystemCallbacks.ObjectList ret = RulesSystemCallbacks.ObjectList.pool.Create();

        // If there are no more matches than requested, all are returned in dictionary order,
        // unsorted.
        if (rangeCheck.Count <= numObjects)
        {
            foreach (GameObject outGO in rangeCheck.Keys)
            {
                ret.list.Add(outGO);
            }
        }
        else
        {
            // Otherwise the nearest remaining match is picked and removed numObjects times. For
            // squared distances 9, 4 and 16 with numObjects 2, the result is the 4 target, then
            // the 9 target. Zero or a negative count returns nothing.
            for (int i = 0; i < numObjects; ++i)
            {
                float minValue = float.MaxValue;
                GameObject minGO = null;
                foreach (KeyValuePair<GameObject, float> kvp in rangeCheck)
                {
                    if (kvp.Value < minValue)
                    {
                        minValue = kvp.Value;
                        minGO = kvp.Key;
                    }
                }
                ret.list.Add(minGO);
                rangeCheck.Remove(minGO);
            }
        }

        return ret;
    }

    /// <summary>
    /// Stops at the first matching target, so dead entries after it are not collected on this call.
    /// Null targets are skipped without removal, and a target with null combat data is removed.
    /// </summary>
    public bool HasObjectInRangeAllegianceDirection(object searchTarget, float range, string allegience = "", Rules.Direction searchDirection = Rules.Direction.CENTER, string tagFilter = "")
    {
        GameObject go = searchTarget as GameObject;
        bool ret = false;

        string searchDirectionString = string.Empty;
        if (!string.IsNullOrEmpty(allegience))
        {
            searchDirectionString = SearchCallbacks.GetTagSearchString(go, allegience);
        }

        if (distances.ContainsKey(go))
        {
            using (RulesSystemCallbacks.ObjectList removeCollection = RulesSystemCallbacks.ObjectList.pool.Create()) // a list of entries that we will remove after the chase operation
            {
                float valueSquared = range * range; // distance is the square distance which is much faster to calculate and call
                foreach (KeyValuePair<GameObject, float> entry in distances[go])
                {
                    GameObject entryGO = entry.Key;
                    if (entryGO == null)
                    {
                        continue;
                    }
                    CombatData cd = ComponentAccessor.GetAccessor(entryGO).combatData;
                    if (cd != null && cd.IsAlive)
                    {
                        // If filtered by tag, check if it matches
                        if (string.IsNullOrEmpty(tagFilter) || cd.objectDescription.ObjectDefinitionReference.tags.Contains(tagFilter))
                        {
                            if (entry.Value < valueSquared)
                            {
                                if (string.IsNullOrEmpty(searchDirectionString) || objectTeam[entryGO] == searchDirectionString || allegience.Equals("ALL"))
                                {
                                    Dictionary<GameObject, Vector3> targetToDirection = directions[go];
                                    if (CheckDirection(targetToDirection[entryGO], searchDirection, go))
                                    {
                                        ret = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        removeCollection.list.Add(entryGO);
                    }
                }

                for (int i = 0; i < removeCollection.list.Count; i++)
                {
                    GameObject removeGO = (GameObject)removeCollection.list[i];
                    distances[go].Remove(removeGO);
                    directions[go].Remove(removeGO);
                    objectTeam.Remove(removeGO);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns CENTER when the pair is not in the table. The vertical tests come first, so a target
    /// above the threshold is ABOVE even if it is in front. For example, with thresholds 6 and -6,
    /// an offset of (0,7,3) gives ABOVE. An offset of (2,1,-3) against forward (0,0,1) has a dot
    /// product of -3 and gives BACK. A dot product of exactly 0 also counts as BACK.
    /// </summary>
    public Rules.Direction GetDirectionBetweenObjects(GameObject source, GameObject target)
    {
        Rules.Direction directionEnum = Rules.Direction.CENTER;

        if (directions.ContainsKey(source))
        {
            Dictionary<GameObject, Vector3> targetToDirection = directions[source];
            if (targetToDirection.ContainsKey(target))
            {
                Vector3 direction = targetToDirection[target];
                if (direction.y > _aboveThreshold)
                {
                    directionEnum = Rules.Direction.ABOVE;
                }
                else if (direction.y < _belowThreshold)
                {
                    directionEnum = Rules.Direction.BELOW;
                }
                else
                {
                    float dot = Vector3.Dot(source.transform.forward, direction);
                    if (dot > 0)
                    {
                        directionEnum = Rules.Direction.FRONT;
                    }
                    else
                    {
                        directionEnum = Rules.Direction.BACK;
                    }
                }
            }
        }

        return directionEnum;
    }
    #endregion

    #region Utility
    /// <summary>
    /// Unlike GetDirectionBetweenObjects, FRONT and BACK do not exclude targets above or below the
    /// thresholds. A target exactly to the side, with a dot product of 0, passes neither. Any other
    /// enum value throws.
    /// </summary>
    static bool CheckDirection(Vector3 direction, Rules.Direction searchDirection, GameObject searchTarget)
    {
        switch (searchDirection)
        {
            case Rules.Direction.CENTER:
                return true;
            case Rules.Direction.ABOVE:
                return direction.y > _aboveThreshold;
            case Rules.Direction.BELOW:
                return direction.y < _belowThreshold;
            case Rules.Direction.FRONT:
                {
                    float dot = Vector3.Dot(searchTarget.transform.forward, direction);
                    return dot > 0;
                }
            case Rules.Direction.BACK:
                {
                    float dot = Vector3.Dot(-searchTarget.transform.forward, direction);
                    return dot > 0;
                }
        }

        throw new Exception("Unhandled case");
    }

    /// <summary>
    /// flatObjectList is rebuilt, but objectTeam is only added to or overwritten, so entries for
    /// objects that lost their tag stay until a query removes them or Activate(false) clears them.
    /// </summary>
    void BuildGameObjectLists()
    {
        GameObject[] team1 = GameObject.FindGameObjectsWithTag("Team1");
        GameObject[] team2 = GameObject.FindGameObjectsWithTag("Team2");
        flatObjectList.Clear();

        for (int i = 0; i < team1.Length; i++)
        {
            GameObject tmp = team1[i];
            if (tmp != null)
            {
                flatObjectList.Add(tmp);
                objectTeam[tmp] = "Team1";
            }
        }

        for (int i = 0; i < team2.Length; i++)
        {
            GameObject tmp = team2[i];
            if (tmp != null)
            {
                flatObjectList.Add(tmp);
                objectTeam[tmp] = "Team2";
            }
        }
    }

    /// <summary>
    /// Records whatever tag the object has. The next BuildGameObjectLists rebuilds the list from
    /// tags, so the object stays only if it is tagged Team1 or Team2.
    /// </summary>
    public void AddToObjectLists(GameObject go)
    {
        if (!flatObjectList.Contains(go))
        {
            flatObjectList.Add(go);
            objectTeam[go] = go.tag;
        }
    }

    void BuildBoundsList()
    {
        flatBounds.Clear();
        for (int i = 0; i < flatObjectList.Count; i++)
        {
            if (flatObjectList[i] != null)
            {
                AddToBoundsList(flatObjectList[i]);
            }
        }
    }

    /// <summary>
    /// A collider's bounds are used first, otherwise those of a SkinnedMeshRenderer on the object
    /// or its children. An object with neither never gets bounds and so never counts as on screen.
    /// An object already listed keeps its first bounds until the next clear. With UpdateOnScreen,
    /// it is tested at once against the main camera's current frustum.
    /// </summary>
    public void AddToBoundsList(GameObject go, bool UpdateOnScreen = false)
    {
        Bounds? bounds = null;
        if (!flatBounds.ContainsKey(go))
        {
            Collider col = go.GetComponent<Collider>();
            if (col != null)
            {
                bounds = col.bounds;
            }
            else
            {
                SkinnedMeshRenderer rend = go.GetComponentInChildren<SkinnedMeshRenderer>();
                if (rend != null)
                {
                    bounds = rend.bounds;
                }
            }

            if (bounds.HasValue)
            {
                flatBounds.Add(go, bounds.Value);
                if (UpdateOnScreen)
                {
                    TestIsOnScreen(go, bounds.Value, GeometryUtility.CalculateFrustumPlanes(Camera.main));
                }
            }
        }
    }

    /// <summary>
    /// Objects are added without a duplicate check. Within a pass each bounds key is tested only
    /// once.
    /// </summary>
    void TestIsOnScreen(GameObject go, Bounds bd, Plane[] planes)
    {
        if (GeometryUtility.TestPlanesAABB(planes, bd))
        {
            onScreenObjects.Add(go);
        }
    }

    public bool IsObjectOnScreen(GameObject go)
    {
        return onScreenObjects.Contains(go);
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// Runs at a random interval of 0.1 to 0.2 seconds. Bounds are rebuilt before every frustum
    /// test, so moving objects are measured again.
    /// </summary>
    IEnumerator BuildOnScreen()
    {
        while (active)
        {
            onScreenObjects.Clear();
            BuildBoundsList();

            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
            foreach (KeyValuePair<GameObject, Bounds> entry in flatBounds)
            {
                TestIsOnScreen(entry.Key, entry.Value, planes);
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
        }
        yield return null;
    }

    /// <summary>
    /// Each unordered pair is visited once, because i starts at x + 1, and both directions are
    /// written. For 4 objects that is 6 pairs and 12 entries. Rows and entries are only added or
    /// overwritten here, never removed.
    /// </summary>
    IEnumerator BuildSearchTable()
    {
        while (active)
        {
            BuildGameObjectLists();

            for (int x = 0; x < flatObjectList.Count; x++)
            {
                GameObject go1 = flatObjectList[x];
                Vector3 go1Pos = go1.transform.position;

                for (int i = x + 1; i < flatObjectList.Count; i++)
                {
                    GameObject go2 = flatObjectList[i];
                    Vector3 go2Pos = go2.transform.position;

                    Vector3 direction = go2Pos - go1Pos;
                    float dist = direction.sqrMagnitude;

                    Dictionary<GameObject, Vector3> dirDict = null;
                    directions.TryGetValue(go1, out dirDict);

                    Dictionary<GameObject, float> distDict = null;
                    distances.TryGetValue(go1, out distDict);
                    // Only dirDict is checked, which relies on a directions row and a distances
                    // row always being created together.
                    if (dirDict == null)
                    {
                        dirDict = new Dictionary<GameObject, Vector3>();
                        dirDict.Add(go2, direction);
                        directions.Add(go1, dirDict);

                        distDict = new Dictionary<GameObject, float>();
                        distDict.Add(go2, dist);
                        distances.Add(go1, distDict);
                    }
                    else
                    {
                        if (!dirDict.ContainsKey(go2))
                        {
                            dirDict.Add(go2, direction);
                        }
                        else
                        {
                            dirDict[go2] = direction;
                        }

                        if (!distDict.ContainsKey(go2))
                        {
                            distDict.Add(go2, dist);
                        }
                        else
                        {
                            distDict[go2] = dist;
                        }
                    }

                    // The mirror entry for go2 uses the negated offset and the same squared
                    // distance.
                    dirDict = null;
                    directions.TryGetValue(go2, out dirDict);

                    distDict = null;
                    distances.TryGetValue(go2, out distDict);
                    if (dirDict == null)
                    {
                        dirDict = new Dictionary<GameObject, Vector3>();
                        dirDict.Add(go1, -direction);
                        directions.Add(go2, dirDict);

                        distDict = new Dictionary<GameObject, float>();
                        distDict.Add(go1, dist);
                        distances.Add(go2, distDict);
                    }
                    else
                    {
                        if (!dirDict.ContainsKey(go1))
                        {
                            dirDict.Add(go1, -direction);
                        }
                        else
                        {
                            dirDict[go1] = -direction;
                        }

                        if (!distDict.ContainsKey(go1))
                        {
                            distDict.Add(go1, dist);
                        }
                        else
                        {
                            distDict[go1] = dist;
                        }
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }

        yield return null;
    }
    #endregion

    /// <summary>
    /// These are the defaults until Activate loads the tuning values. They are static, so they are
    /// shared by CheckDirection and all instances.
    /// </summary>
    static float _aboveThreshold = 6f;
    static float _belowThreshold = -6f;
}
