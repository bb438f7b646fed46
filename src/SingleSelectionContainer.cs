/*
 * Generic NGUI lists that build one row per data item from a prefab and keep a single selected
 * row. SingleSelectionContainer stores items in a dictionary keyed through the comparer, mapping
 * each item to a display type. Mutators only mark the grid dirty; Update rebuilds every row on the
 * next frame the object is active and sets the scroll bar a few frames later. Rows report clicks
 * through SelectionEvent into OnEntrySelected, which highlights one row and remembers its data so
 * a rebuild can highlight it again. SingleSelectionTable holds a caller's collection and rebuilds
 * only when UpdateGrid runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using TalviNia;


/// <summary>
/// The comparer defines item identity for the dictionary, removal, display-type changes and
/// reselection; the new() constraint lets Awake construct it.
/// </summary>
public abstract class SingleSelectionContainer<DataType, DataDisplayType,  ContainerType, DataTypeComparer> : UIGrid, ISingleSelectable
    where DataTypeComparer : IEqualityComparer<DataType>, new()
    where ContainerType : UIWidgetContainer
{

    /// <summary>
    /// Row components from the last rebuild; every rebuild destroys and refills them.
    /// </summary>
    protected List<ISelectableObjectEntry> m_UIEntries;
    /// <summary>
    /// Keyed through the comparer, so two items it calls equal cannot both be added; rows are built
    /// in this dictionary's enumeration order.
    /// </summary>
    protected Dictionary<DataType, DataDisplayType> m_DataEntries;
    public UnityEngine.GameObject m_DisplayedEntryPrefab;

    public UIScrollBar m_ScrollBar = null;
    public UIScrollView m_ScrollView = null;

    /// <summary>
    /// When true, the scroll bar keeps its value across rebuilds; when false, it goes to the top or
    /// centers on AutoCenterItemIndex.
    /// </summary>
    public bool PreserveScrollingPosition { get; set; }
    public bool PreservePreviousSelection { get; set; }
    public int AutoCenterItemIndex { get; set; }

    /// <summary>
    /// Dirty flag, so several mutations in one frame lead to a single rebuild in Update.
    /// </summary>
    protected bool m_GridNeedsUpdate = false;
    /// <summary>
    /// Holds default(DataType) until a row is picked, and is matched through the comparer on each
    /// rebuild.
    /// </summary>
    protected DataType m_LastSelectedDataEntry;

    protected DataTypeComparer m_DataComparer;

    private float m_PreviousScrollPosition;
    private bool m_ScrollPositionNeedsRestoring;
    private int m_UpdateCounter;

    //Min number of items for which scrollbar is resizable
    public abstract int MinNumberOfItemsForScrolling { get; }

    #region overridable api
    /// <summary>
    /// Creates the collections every mutator uses, so it must run before any data is set; overrides
    /// need to call it.
    /// </summary>
    public virtual void Awake()
    {
        PreservePreviousSelection = true;
        AutoCenterItemIndex = 0;
        m_DataComparer = new DataTypeComparer();
        m_UIEntries = new List<ISelectableObjectEntry>();
        m_DataEntries = new Dictionary<DataType, DataDisplayType>(m_DataComparer);

    }
    public virtual void Update()
    {
        // While the grid is inactive the flag stays set, so data given to a hidden grid is built
        // the first time it becomes active.
        if (m_GridNeedsUpdate && this.gameObject.activeInHierarchy)
        {
            UpdateDisplayFromData();
            m_GridNeedsUpdate = false;
        }

        if (PreserveScrollingPosition && m_ScrollPositionNeedsRestoring)
        {
            // Restores the value saved by UpdateDisplayFromData, or sets 0 when too few items are
            // listed to scroll.
            ++m_UpdateCounter;
            //2 updates is the sweet spot for this, 1 does not work, 3 gives no benefit
            if (m_UpdateCounter == 2)
            {
                //if the number of entries is too small for scrolling, just reset the scroll bar to 0, position of scroll view is reset already
                if (m_DataEntries.Count >= MinNumberOfItemsForScrolling)
                {
                    m_ScrollBar.value = m_PreviousScrollPosition;
                }
                else
                {
                    m_ScrollBar.value = 0;
                }
                m_UpdateCounter = 0;
                m_ScrollPositionNeedsRestoring = false;
            }
        }
        else if (m_ScrollBar != null && m_ScrollPositionNeedsRestoring)
        {
            // Without preservation the bar is set on the third frame, and m_ScrollView must be
            // assigned as well.
            ++m_UpdateCounter;
            if (m_UpdateCounter == 3)
            {
                //if the number of entries is too small for scrolling, just reset the scroll bar to 0, position of scroll view is reset already
                if (m_DataEntries.Count >= MinNumberOfItemsForScrolling)
                {
                    if (AutoCenterItemIndex > MinNumberOfItemsForScrolling)
                    {
                        // Centering example: with a minimum of 5, 20 items and index 10,
                        // shiftedIndex is 5 and the value is (5 + 2.5) / 15 = 0.5. Index 18 gives
                        // 15.5 / 15, clamped to 1. An index of 5 or less keeps the bar at 0.
                        int shiftedIndex = AutoCenterItemIndex - MinNumberOfItemsForScrolling;
                        float shifedCenterValue = (shiftedIndex + MinNumberOfItemsForScrolling / 2.0f) / (m_DataEntries.Count - MinNumberOfItemsForScrolling);
                        m_ScrollView.ResetPosition();
                        m_ScrollBar.value = Mathf.Min(shifedCenterValue, 1.0f);
                    }
                    else
                    {
                        m_ScrollBar.value = 0;
                        m_ScrollView.ResetPosition();
                    }
                }
                else
                {
                    m_ScrollBar.value = 0;
                    m_ScrollView.ResetPosition();
                }
                // Cleared after use so the next rebuild goes to the top unless a new index is set.
                AutoCenterItemIndex = 0;
                m_UpdateCounter = 0;
                m_ScrollPositionNeedsRestoring = false;
            }
        }
    }
    #endregion

    #region user interaction callback
    /// <summary>
    /// Matches rows by GameObject, selects that row and deselects all others; a GameObject that is
    /// not among the rows deselects every row.
    /// </summary>
    public void OnEntrySelected(GameObject selectedEntry)
    {
        foreach (ISelectableObjectEntry entry in m_UIEntries)
        {
            if (entry.GetGameObject() == selectedEntry)
            {
                entry.SetSelected();
            }
            else
            {
                entry.SetDeselected();
            }
        }
        

        if (PreservePreviousSelection)
        {
            // Saving the data rather than the row lets the highlight survive rebuilds that destroy
            // every row.
            m_LastSelectedDataEntry = GetDisplayedDataEntry(selectedEntry).GetData();
        }
    }
    #endregion

    #region protected helper methods

    protected virtual void UpdateDisplayFromData()
    {
        // Read before the old rows are destroyed; it stays 0 when position is not preserved.
        m_PreviousScrollPosition = 0;
        if (PreserveScrollingPosition)
        {
            m_PreviousScrollPosition = m_ScrollBar.value;
	    }

        //Reset old entries
        ClearUIEntries();
        foreach (KeyValuePair<DataType,DataDisplayType> dataEntry in m_DataEntries)
        {
            AddNewUIEntryFromPrefab(dataEntry.Key, dataEntry.Value);
        }
        //This propagates the events to all children so that the lean tween is generated at the correct time
        this.Reposition();

        // Tells Update to adjust the scroll bar a few frames from now.
        m_ScrollPositionNeedsRestoring = true;
	}

    protected DataListEntry<DataType, DataDisplayType> GetDisplayedDataEntry(GameObject gameObjectEntry)
    {
        System.Object displayedDataEntryObject = gameObjectEntry.GetComponent(typeof(DataListEntry<DataType, DataDisplayType>));
        return (displayedDataEntryObject as DataListEntry<DataType, DataDisplayType>);
    }

    /// <summary>
    /// The prefab needs a component deriving from DataListEntry&lt;DataType, DataDisplayType&gt;
    /// that also implements ISelectableObjectEntry; the container subscribes to its SelectionEvent
    /// and adds it to m_UIEntries.
    /// </summary>
    protected void AddNewUIEntryFromPrefab(DataType dataEntry, DataDisplayType displayType)
    {
        GameObject newEntryGameObject = NGUITools.AddChild(this.gameObject, m_DisplayedEntryPrefab);
        System.Object newEntryObject = newEntryGameObject.GetComponent(typeof(DataListEntry<DataType,DataDisplayType>));

        (newEntryObject as DataListEntry<DataType,DataDisplayType>).SetData(dataEntry, displayType);
        
        (newEntryObject as ISelectableObjectEntry).SelectionEvent += this.OnEntrySelected;

        m_UIEntries.Add(newEntryObject as ISelectableObjectEntry);

        // Equality goes through the comparer, so a fresh object that the comparer matches, such as
        // an invitation with the remembered id under InvitationComparer, is highlighted again.
        if (PreservePreviousSelection && m_DataComparer.Equals(dataEntry,m_LastSelectedDataEntry))
        {
            (newEntryObject as ISelectableObjectEntry).SetSelected();
        }
        //Ad-hoc : update the depth of newly created panel children so that it goes well with its parent
        UIPanel panel = this.gameObject.transform.parent.GetComponent<UIPanel>();
        // Nested panels are lifted above the parent panel; with parent depth 3, a child panel at
        // depth 1 becomes 5. This needs the grid to have a parent transform.
        UIPanel[] panels = newEntryGameObject.GetComponentsInChildren<UIPanel>(true);
        if (panel != null)
        {
            foreach (UIPanel p in panels)
            {
                p.depth += (panel.depth + 1);
            }
        }
    }

    /// <summary>
    /// Counts data items, not rows, so it changes at once, before the next rebuild.
    /// </summary>
    public int ItemsCount()
    {
        return m_DataEntries.Count;
    }

    /// <summary>
    /// Replaces all items, giving each the same display type.
    /// </summary>
    public void SetDataSource(ICollection<DataType> dataSource, DataDisplayType displayType)
    {
        m_DataEntries.Clear();
        AddDataSource(dataSource, displayType);
    }

    /// <summary>
    /// An item the comparer matches to one already present makes Add throw, after the earlier items
    /// of the same source were added.
    /// </summary>
    public void AddDataSource(ICollection<DataType> dataSource, DataDisplayType displayType)
    {
        foreach (DataType dataEntry in dataSource)
        {
            m_DataEntries.Add(dataEntry, displayType);
        }

        m_GridNeedsUpdate = true;
    }

	public void AddDataEntry(DataType dataEntry, DataDisplayType displayType)
	{
       m_DataEntries.Add(dataEntry, displayType);
       m_GridNeedsUpdate = true;
	}

    /// <summary>
    /// Matches are collected first because a Dictionary cannot be changed while it is enumerated;
    /// the grid is dirtied only when something was removed.
    /// </summary>
    public void RemoveDataEntry(DataType dataEntryToRemove)
    {
        List<DataType> entriesToRemove = new List<DataType>();
        foreach (KeyValuePair<DataType, DataDisplayType> dataEntryDisplayTypePair in m_DataEntries)
        {
            if (m_DataComparer.Equals(dataEntryDisplayTypePair.Key, dataEntryToRemove))
            {
                entriesToRemove.Add(dataEntryDisplayTypePair.Key);
            }
        }
        foreach (DataType dataEntryToBeErased in entriesToRemove)
        {
            m_DataEntries.Remove(dataEntryToBeErased);
        }

        if (entriesToRemove.Count > 0)
        {
            m_GridNeedsUpdate = true;
        }
    }

    public void RemoveAllDataEntries()
    {
        m_DataEntries.Clear();
        m_GridNeedsUpdate = true;
    }

    /// <summary>
    /// Only the display type changes; the stored key object stays, so new field values on the
    /// argument are not shown. An item that is not present changes nothing.
    /// </summary>
    public void SetDataEntryDisplayType(DataType dataEntry, DataDisplayType newDisplayType)
    {
        List<DataType> dataEntryToChange = new List<DataType>();
        foreach (DataType entry in m_DataEntries.Keys)
        {
            if (m_DataComparer.Equals(entry,dataEntry))
            {
                dataEntryToChange.Add(entry);
                m_GridNeedsUpdate = true;
            }
        }

        foreach (DataType entry in dataEntryToChange)
        {
            m_DataEntries[entry] = newDisplayType;
        }
    }

    public bool ContainsDataEntry(DataType dataEntry)
    {
        return m_DataEntries.ContainsKey(dataEntry);
    }

    /// <summary>
    /// DestroyImmediate removes the rows at once, so the Reposition below lays out only what is
    /// left.
    /// </summary>
    protected virtual void ClearUIEntries()
    {
        foreach (ISelectableObjectEntry entry in m_UIEntries)
        {
            UnityEngine.GameObject.DestroyImmediate(entry.GetGameObject());
        }
        m_UIEntries.Clear();
        Reposition();
    }
    #endregion

}

/// <summary>
/// Table variant without selection memory. It keeps the caller's collection itself, and
/// SetDataSource and OnDataSourceUpdate only raise m_GridNeedsUpdate; rows change only when
/// UpdateGrid runs.
/// </summary>
public class SingleSelectionTable<DataType, DataDisplayType> : UITable, ISingleSelectable
{
    protected List<ISelectableObjectEntry> m_UIEntries;
    protected ICollection<DataType> m_DataEntries;
    public UnityEngine.GameObject m_DisplayedEntryPrefab;

    public bool m_GridNeedsUpdate = false;

    protected DataDisplayType m_DisplayType;
    public void Awake()
    {
        m_UIEntries = new List<ISelectableObjectEntry>();
    }

    public void OnEntrySelected(GameObject selectedEntry)
    {
        foreach (ISelectableObjectEntry entry in m_UIEntries)
        {
            if (entry.GetGameObject() == selectedEntry)
            {
                entry.SetSelected();
            }
            else
            {
                entry.SetDeselected();
            }
        }
    }

    public void UpdateGrid()
    {
        //AD-HOC:LEADERBOARD: Leaderboard flashes items when sorting
        //The fix is to do the updating of the grid in a deffered manner so that the order of the
        //leaderbaord items conform to be updated when hiding the old 'sorting tabs'
        //instead it was updating and showing imidiately and the hidding after a while
        ClearUIEntries();
        if (m_DataEntries != null)
        {
            foreach (DataType dataEntry in m_DataEntries)
            {
                AddNewUIEntryFromPrefab(dataEntry, m_DisplayType);
            }
        }
        Reposition();
    }

    protected void AddNewUIEntryFromPrefab(DataType dataEntry, DataDisplayType displayType)
    {
        GameObject newEntryGameObject = NGUITools.AddChild(this.gameObject, m_DisplayedEntryPrefab);
        System.Object newEntryObject = newEntryGameObject.GetComponent(typeof(DataListEntry<DataType, DataDisplayType>));

        (newEntryObject as DataListEntry<DataType, DataDisplayType>).SetData(dataEntry, displayType);

        (newEntryObject as ISelectableObjectEntry).SelectionEvent += this.OnEntrySelected;

        m_UIEntries.Add(newEntryObject as ISelectableObjectEntry);
    }

    /// <summary>
    /// Counts built rows, unlike the container's ItemsCount, which counts data items.
    /// </summary>
    public int ItemsCount()
    {
        return m_UIEntries.Count;
    }

    public void SetDataSource(ICollection<DataType> dataSource, DataDisplayType displayType)
    {
        m_DataEntries = dataSource;
        m_DisplayType = displayType;
        m_GridNeedsUpdate = true;
    }

    protected void ClearUIEntries()
    {
        foreach (ISelectableObjectEntry entry in m_UIEntries)
        {
            NGUITools.Destroy(entry.GetGameObject());
        }
        m_UIEntries.Clear();
    }

    public void OnDataSourceUpdate()
    {
        m_GridNeedsUpdate = true;
    }
}
