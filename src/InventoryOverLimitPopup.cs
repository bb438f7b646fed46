/*
 * A screen warning that the active character's items plus pending rewards exceed the inventory
 * size. OnPush computes the excess and disables the expand button once the inventory size equals
 * the tuning cap. ShownFrom, called after the push, sets the button label and the mode that
 * ExpandButtonClicked branches on. From the inventory, expanding records the user's agreement and
 * closes; from the campaign, it closes this popup and the mission details and opens the inventory
 * screen.
 */
using System;
using UnityEngine;
using carnage.client;
using Rules;
using System.Linq;
using online.common.services.itemtx;

public class InventoryOverLimitPopup : UIScreen
{
    public enum InventoryOverLimitShownFrom
    {
        InventoryOverLimitInventory,
        InventoryOverLimitCampaign
    }

    [SerializeField]
    UILabel m_overLimitCountLabel = null;
    [SerializeField]
    UIButton m_expandButton = null;
    [SerializeField]
    UILabel m_expandButtonLabel = null;
    [SerializeField]
    UILabel m_continueButtonLabel = null;
    /// <summary>
    /// Holds the first enum value, InventoryOverLimitInventory, when ShownFrom is never called.
    /// </summary>
    InventoryOverLimitShownFrom m_shownFrom;
    bool m_userAgreedToExpand;

    public bool UserAgreedToExpand
    {
        get { return m_userAgreedToExpand; }
    }

    public override void OnPush()
    {
        base.OnPush();

        // Reset on every push so an agreement from an earlier showing is not reported again.
        m_userAgreedToExpand = false;
        CarnageClient client = CarnageOnlineManager.Instance.Client;
        int rewardItemCount = client.GetActiveCharacterRewardItems().Count();
        int activeCharacterInventoryItem = client.GetActiveCharacterInventoryItems().Count();
        int maxItems = client.GetActiveCharacterInventorySize();
        // Example: 18 items held plus 5 rewards against a size of 20 gives 3 over.
        int overBy = activeCharacterInventoryItem + rewardItemCount - maxItems;
        m_overLimitCountLabel.text = TalviNia.LocManager.Instance.GetSubstitutedLocString("your_inventory_is_over_id", new string[] { "${num_items}" }, new object[] { overBy.ToString() });

        int storageCap = GameTuningData.Get().GetMaxInventorySize();
        if (maxItems == storageCap)
        {
            // The inventory is already at its maximum size and cannot be expanded any more, so disable the buttons.
            UIButton[] buttons = m_expandButton.GetComponents<UIButton>();
            foreach (UIButton btn in buttons)
            {
                btn.enabled = false;
                btn.SetState(UIButtonColor.State.Disabled, true);
            }
        }

    }

    public void ExpandButtonClicked()
    {
        int storageCap = GameTuningData.Get().GetMaxInventorySize();
        if (m_shownFrom == InventoryOverLimitShownFrom.InventoryOverLimitInventory)
        {
            m_userAgreedToExpand = true;
            PopMe();
        }
        else if (m_shownFrom == InventoryOverLimitShownFrom.InventoryOverLimitCampaign)
        {
            // This popup is popped before the mission details screen, and then the inventory
            // screen is pushed onto what remains.
            PopMe();
            ScreenManager.Instance.PopScreen<MissionDetailsPopup>();
            ScreenManager.Instance.PushScreen<InventoryScreen>();
        }
    }

    public void ContinueButtonClicked()
    {
        PopMe();
    }

    public void ShownFrom(InventoryOverLimitShownFrom shownFrom)
    {
        if (shownFrom == InventoryOverLimitShownFrom.InventoryOverLimitCampaign)
        {
            m_expandButtonLabel.text = TalviNia.LocManager.Instance.GetLocString("inventory_id");
        }
        else if (shownFrom == InventoryOverLimitShownFrom.InventoryOverLimitInventory)
        {
            m_expandButtonLabel.text = TalviNia.LocManager.Instance.GetLocString("expand_id");
        }
        m_shownFrom = shownFrom;
    }
}
