using UnityEngine;

/// <summary>
/// The code input offered when codes were saved for later: a drop-down of the saved codes puts
/// the chosen one in the input, the first one to begin with.
/// </summary>
public class RedeemInputDropdownPopup : RedeemInputPopup
{
    [SerializeField]
    UIPopupList m_savedCodes = null;

    public override void OnPush()
    {
        base.OnPush();
        m_savedCodes.items = new System.Collections.Generic.List<string>(Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.marketingRedemptionCodes);
        EventDelegate.Set(m_savedCodes.onChange, SavedCodeSelected);
        if (m_savedCodes.items.Count > 0)
        {
            m_savedCodes.value = m_savedCodes.items[0];
            SetRedeemCode(m_savedCodes.value);
        }
    }

    void SavedCodeSelected()
    {
        SetRedeemCode(m_savedCodes.value);
    }
}
