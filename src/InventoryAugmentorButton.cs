/*
 * Represents one augmentor slot of the wargear currently shown, chosen by index. It listens for
 * OnDisplayingWargearInfo from Awake until OnDestroy and hides itself when the wargear has no slot
 * at its index. Otherwise it shows either the slot's icon for a store item, the installed
 * augmentor with its rank, or an empty slot with an insert prompt. Clicking opens the attach or
 * upgrade popup, and only for owned items.
 */
using carnage.client.unity;
using online.common.services.itemtx;
using carnage.common.services.players;
using TalviNia;
using Rules;
using UnityEngine;

public class InventoryAugmentorButton : MonoBehaviour
{
    /// <summary>
    /// Zero-based slot position, used both against augmentorSlots.Count and to index augments.
    /// </summary>
    public int index;
    public UISprite iconSprite;
    public UISprite backgroundSprite;
    public UISprite frameSprite;
    public UILabel actionLabel;
    public UILabel rankValueLabel;
    public UILabel rankLabel;

    private online.common.services.itemtx.ItemInstanceDTO itemInstance;
    private WargearInstance wargearInstance;

    private string insertId = "augmentorInsert";
    private string upgradeId = "augmentorUpgrade";
    private string slotId = "augmentorSlot";

    private void Awake()
    {
        // The subscription lasts until OnDestroy, so the handler still runs while the object is
        // inactive and can re-activate it.
        EventBus.Instance.AddListener<OnDisplayingWargearInfo>(OnDisplayWargear);
    }

    private void OnDestroy()
    {
        EventBus.Instance.RemoveListener<OnDisplayingWargearInfo>(OnDisplayWargear);
    }

    void OnDisplayWargear(object sender, OnDisplayingWargearInfo args)
    {
        itemInstance = args.item;
        wargearInstance = args.wargear;
        // With two slots, buttons with index 0 and 1 show and a button with index 2 hides.
        if (wargearInstance.desc.augmentorSlots.Count > index) 
        {
            gameObject.SetActive(true);
            var augmentor = wargearInstance.augments[index];

            // A null item means a store item: the slot's icon is shown without rank.
            if (itemInstance == null)
            {
                actionLabel.text = LocManager.Instance.GetLocString(slotId);
                rankLabel.gameObject.SetActive(false); 
                rankValueLabel.gameObject.SetActive(false);
                WargearIconHelper.SetIcon(iconSprite, wargearInstance.desc.augmentorSlots[index].icon);
                WargearIconHelper.SetBackground(backgroundSprite, wargearInstance.desc.augmentorSlots[index].icon);
            }
            else if (augmentor != null) 
            {
                actionLabel.text = LocManager.Instance.GetLocString(upgradeId);
                rankLabel.gameObject.SetActive(true);
                rankValueLabel.gameObject.SetActive(true);

                rankValueLabel.text = augmentor.level.ToString();
                WargearIconHelper.SetIcon(iconSprite, augmentor.desc.icon);
                WargearIconHelper.SetBackground(backgroundSprite, augmentor.desc.icon);
            }
            else 
            {
                actionLabel.text = LocManager.Instance.GetLocString(insertId);
                rankLabel.gameObject.SetActive(false);
                rankValueLabel.gameObject.SetActive(false);
                WargearIconHelper.SetIcon(iconSprite, wargearInstance.desc.augmentorSlots[index].icon);
                WargearIconHelper.SetBackground(backgroundSprite, wargearInstance.desc.augmentorSlots[index].icon);
            }


            WargearIconHelper.SetFrameBorder(frameSprite, 5);
        }
        else 
        {
            gameObject.SetActive(false);
        }
    }

    public void OnButtonClicked()
    {
        // Store items, whose item is null, ignore clicks.
        if (itemInstance != null)
        {
            if (wargearInstance.augments[index] == null)
            {
                AttachAugmentorPopup.Display(itemInstance, wargearInstance, index);
            }
            else
            {
                // The augmentor id is read from the item metadata at the same index and then
                // resolved to its own DTO.
                var augmentorId = itemInstance.GetMetaData().wargearMeta.augmentors[index].Value;
                var augmentor = CarnageOnlineManager.Instance.Client.GetItemInstanceDTOFromId(augmentorId);
                UpgradeAugmentorPopup.Display(augmentor, wargearInstance.augments[index], wargearInstance, itemInstance, index);
            }
        }
    }
}
