using online.common.services;

/// <summary>
/// A row of the companion panel (CompanionSelectionLeaderboard): a friend on the mission's
/// leaderboard, or a friend or other player to take along, shown by name. Selecting a player
/// picks them as the mission's companion; an empty row, the player's own and a companion used
/// recently pick no one.
/// </summary>
public class CompanionLeaderboardEntry : DataListEntry<LeaderboardEntry, CompanionLeaderboardEntryState>, ISelectableObjectEntry
{
    const CompanionLeaderboardEntryState NO_PICK_STATES = CompanionLeaderboardEntryState.PlaceholderEntry | CompanionLeaderboardEntryState.MeEntry | CompanionLeaderboardEntryState.CompanionCooldownEntry;

    public UILabel m_NameLabel;
    public UnityEngine.GameObject m_SelectedState;

    private event SelectionEventDelegate m_SelectionEvent;

    public void Awake()
    {
        SetDeselected();
    }

    public override void UpdateFromData()
    {
        m_NameLabel.text = m_DataEntry.userInfo.displayName;
    }

    public void OnEntrySelected()
    {
        if ((m_EntryDisplayType & NO_PICK_STATES) == 0)
        {
            m_SelectionEvent(gameObject);
            Singleton<EventBus>.Instance.Send(new OnCompanionWargearChoice() { CustomCompanionInfo = new CompanionChoiceInfo() });
        }
    }

    public void SetSelected()
    {
        m_SelectedState.SetActive(true);
    }

    public void SetDeselected()
    {
        m_SelectedState.SetActive(false);
    }

    public bool IsSelected()
    {
        return m_SelectedState.activeSelf;
    }

    event SelectionEventDelegate ISelectableObjectEntry.SelectionEvent
    {
        add { m_SelectionEvent += value; }
        remove { m_SelectionEvent -= value; }
    }

    UnityEngine.GameObject ISelectableObjectEntry.GetGameObject()
    {
        return gameObject;
    }
}
