/*
 * Search-result table built on the single-selection container. After the base lays out the user
 * rows, it adds non-selectable extra rows depending on the search state: a progress row, a "no
 * results" row or nothing, plus a spacer at the end. These extra rows are tracked separately, so
 * clearing the UI destroys them too.
 */
using System.Collections.Generic;
using online.common.services;

public class FriendSearchTable : SingleSelectionContainer<UserInfo, FriendEntryState, UITable, UserInfoComparer>
{
    public UnityEngine.GameObject m_InertEntryPrefab;
    public UnityEngine.GameObject m_SearchProgressPrefab;

    SearchTableState m_FriendSearchTableState = SearchTableState.ShowingDefaultResults;
    /// <summary>
    /// Rows not backed by data (progress, "no results" and spacer) that ClearUIEntries must
    /// destroy.
    /// </summary>
    List<UnityEngine.GameObject> m_InertEntries = new List<UnityEngine.GameObject>();

    public SearchTableState FriendSearchTableState
    {
        get
        {
            return m_FriendSearchTableState;
        }

        set
        {
            m_FriendSearchTableState = value;
            // Changing the state sets m_GridNeedsUpdate, so the table rebuilds and the extra rows
            // match the new state.
            m_GridNeedsUpdate = true;
        }
    }

    public override int MinNumberOfItemsForScrolling
    {
        get
        {
            return 5;
        }
    }

    protected override void ClearUIEntries()
    {
        base.ClearUIEntries();

        foreach (UnityEngine.GameObject inertEntry in m_InertEntries)
        {
            NGUITools.Destroy(inertEntry);
        }
        // The list is emptied after destroying, so a later clear does not touch destroyed objects.
        m_InertEntries.Clear();
    }

    protected override void UpdateDisplayFromData()
    {
        // The base runs first so m_UIEntries already holds the real rows. The "no results" check
        // below depends on that count.
        base.UpdateDisplayFromData();

        if (FriendSearchTableState == SearchTableState.ShowingDefaultResults)
        {
            // Don't Show Anything.
        }
        else if (FriendSearchTableState == SearchTableState.ShowingSearchInProgress)
        {
            // Just add the searchinprogresslabel.
            UnityEngine.GameObject searchProgressEntry = NGUITools.AddChild(gameObject, m_SearchProgressPrefab);
            m_InertEntries.Add(searchProgressEntry);
            searchProgressEntry.GetComponent<SearchProgressEntry>().m_SearchInProgress.SetActive(true);
            searchProgressEntry.GetComponent<SearchProgressEntry>().m_SearchNoResults.SetActive(false);
        }
        else if (FriendSearchTableState == SearchTableState.ShowingSearchResults && m_UIEntries.Count == 0)
        {
            // Just add the nosearchresultslabel.
            UnityEngine.GameObject searchProgressEntry = NGUITools.AddChild(gameObject, m_SearchProgressPrefab);
            m_InertEntries.Add(searchProgressEntry);
            searchProgressEntry.GetComponent<SearchProgressEntry>().m_SearchInProgress.SetActive(false);
            searchProgressEntry.GetComponent<SearchProgressEntry>().m_SearchNoResults.SetActive(true);
        }

        // Add Spacer Item
        UnityEngine.GameObject inertEntry = NGUITools.AddChild(gameObject, m_InertEntryPrefab);
        m_InertEntries.Add(inertEntry);

        Reposition();
    }
}
