using online.common.services.itemtx;
using Rules;
using TalviNia;
using UnityEngine;

namespace carnage.client.unity
{
    /// <summary>
    /// Shows the augmentor in a wargear's slot, its name, icon and rank; upgrading raises its rank
    /// by one (UpgradeAugmentorEventArgs, saved with the inventory, where the server charges for
    /// it) and closes the popup.
    /// </summary>
    public class UpgradeAugmentorPopup : UIScreen
    {
        [SerializeField]
        UILabel m_nameLabel = null;
        [SerializeField]
        UILabel m_rankLabel = null;
        [SerializeField]
        UISprite m_icon = null;

        ItemInstanceDTO m_augmentorItem;
        AugmentorInstance m_augmentor;
        WargearInstance m_wargear;
        ItemInstanceDTO m_wargearItem;

        public static void Display(ItemInstanceDTO augmentorItem, AugmentorInstance augmentor, WargearInstance wargear, ItemInstanceDTO wargearItem, int index)
        {
            UpgradeAugmentorPopup popup = ScreenManager.Instance.PushScreen<UpgradeAugmentorPopup>();
            popup.m_augmentorItem = augmentorItem;
            popup.m_augmentor = augmentor;
            popup.m_wargear = wargear;
            popup.m_wargearItem = wargearItem;
            popup.m_nameLabel.text = LocManager.Instance.GetLocString(augmentor.desc.locName.id);
            popup.m_rankLabel.text = augmentor.level.ToString();
            popup.m_icon.SetIcon(augmentor.desc.icon);
        }

        public void UpgradeButtonClicked()
        {
            m_augmentor.level++;
            m_augmentorItem.level = m_augmentor.level;
            PopMe();
            EventBus.Instance.Send(new UpgradeAugmentorEventArgs(m_augmentorItem));
            EventBus.Instance.Send(new OnDisplayingWargearInfo() { wargear = m_wargear, item = m_wargearItem });
        }
    }
}
