using UnityEngine;

/// <summary>
/// The codex: the lore entries, listed in a table, that CodexManager fills and jumps to. A row (a
/// copy of the entry prefab, named after its entry) shows the entry's text.
/// </summary>
public class CodexPopup : UIScreen
{
    public UITable m_EntryTable;
    public GameObject m_EntryPrefab;

    public override void OnPush()
    {
        base.OnPush();
        CodexManager.Instance.FillCodex(this);
    }
}
