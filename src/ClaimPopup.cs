using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists rewards the player receives (quest, fireteam, mission or sale loot) under a title. With
/// chests each reward comes in a chest to open, and the popup can be closed once every chest has
/// been opened.
/// </summary>
public class ClaimPopup : UIScreen
{
    [SerializeField]
    UILabel m_titleLabel = null;
    [SerializeField]
    UIGrid m_rewardGrid = null;
    [SerializeField]
    RewardInstanceGUI m_rewardPrefab = null;
    [SerializeField]
    RewardClaimChest m_chestPrefab = null;
    [SerializeField]
    GameObject m_closeButton = null;

    int m_closedChests;

    public void SetupPopup(string title, List<Reward> rewards, bool useChests)
    {
        m_titleLabel.text = title;
        m_closedChests = useChests ? rewards.Count : 0;
        foreach (Reward reward in rewards)
        {
            GameObject prefab = useChests ? m_chestPrefab.gameObject : m_rewardPrefab.gameObject;
            RewardInstanceGUI rewardGUI = NGUITools.AddChild(m_rewardGrid.gameObject, prefab).GetComponent<RewardInstanceGUI>();
            rewardGUI.SetReward(reward);
            if (useChests)
            {
                ((RewardClaimChest)rewardGUI).claimPopup = this;
            }
        }
        m_rewardGrid.Reposition();
        m_closeButton.SetActive(m_closedChests == 0);
    }

    public void ChestOpened()
    {
        if (--m_closedChests == 0)
        {
            m_closeButton.SetActive(true);
        }
    }
}
