/// <summary>
/// Base for list rows that store one data item and one display mode. SetData and SetDataDisplayType
/// store their input, then call the subclass's UpdateFromData to redraw. GetData returns the stored
/// item.
/// </summary>
public abstract class DataListEntry<DataType, DataDisplayType> : UnityEngine.MonoBehaviour
{
    protected DataType m_DataEntry;
    protected DataDisplayType m_EntryDisplayType;

    public abstract void UpdateFromData();

    public virtual void SetData(DataType data, DataDisplayType displayType)
    {
        m_DataEntry = data;
        m_EntryDisplayType = displayType;
        UpdateFromData();
    }

    public virtual DataType GetData()
    {
        return m_DataEntry;
    }

    public virtual void SetDataDisplayType(DataDisplayType displayType)
    {
        m_EntryDisplayType = displayType;
        UpdateFromData();
    }
}
