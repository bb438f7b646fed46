/*
 * Shows or hides one of four named description panels: store, reward, inventory or backroom. Each
 * setter changes only its own panel, so callers choose which combination is visible.
 */
using Rules;
using UnityEngine;

public class DescriptionPanelModule : ModuleContext 
{
    public void SetPanelStore(bool isActive)
    {
        GameObject storePanel = GetElement("store", true);
        storePanel.SetActive(isActive);
    }

    public void SetPanelReward(bool isActive)
    {
        GameObject rewardPanel = GetElement("reward", true);
        rewardPanel.SetActive(isActive);
    }

    public void SetPanelInventory(bool isActive)
    {
        GameObject inventoryPanel = GetElement("inventory", true);
        inventoryPanel.SetActive(isActive);
    }

    public void SetPanelBackroom(bool isActive)
    {
        GameObject backroomPanel = GetElement("backroom", true);
        backroomPanel.SetActive(isActive);
    }
}
