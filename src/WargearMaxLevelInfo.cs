using online.common.services.itemtx;
using UnityEngine;

/// <summary>
/// The inventory screen's line about the selected wargear's level and its level cap. It follows
/// item selections between Initialize and RemoveListeners.
/// </summary>
public class WargearMaxLevelInfo : MonoBehaviour
{
    public UILabel levelLabel;

    public void Initialize()
    {
        Singleton<EventBus>.Instance.AddListener<SelectItemEventArgs>(OnItemSelected);
        Singleton<EventBus>.Instance.AddListener<SelectEquippedItemEventArgs>(OnEquippedItemSelected);
    }

    public void RemoveListeners()
    {
        Singleton<EventBus>.Instance.RemoveListener<SelectItemEventArgs>(OnItemSelected);
        Singleton<EventBus>.Instance.RemoveListener<SelectEquippedItemEventArgs>(OnEquippedItemSelected);
    }

    private void OnItemSelected(object sender, SelectItemEventArgs args)
    {
        Show(args.ItemInstance);
    }

    private void OnEquippedItemSelected(object sender, SelectEquippedItemEventArgs args)
    {
        Show(args.ItemInstance);
    }

    private void Show(ItemInstanceDTO item)
    {
        levelLabel.text = item.level + " / " + item.GetMetaData().maxLvl;
    }
}
