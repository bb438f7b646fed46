using System.Collections.Generic;
using online.common.services.itemtx;
using Rules;
using TalviNia;
using UnityEngine;

namespace carnage.client.unity
{
    /// <summary>
    /// Shows the augmentor in a wargear's slot, its name, icon and rank, and the silver price of
    /// the next rank; upgrading pays it and raises its rank by one (UpgradeAugmentorEventArgs,
    /// saved with the inventory, where the server charges for it) and closes the popup. Without the
    /// silver the upgrade is refused with the game's not-enough-currency popup.
    /// </summary>
    public class UpgradeAugmentorPopup : UIScreen
    {
        [SerializeField]
        UILabel m_nameLabel = null;
        [SerializeField]
        UILabel m_rankLabel = null;
        [SerializeField]
        UISprite m_icon = null;
        [SerializeField]
        UILabel m_costLabel = null;
        [SerializeField]
        UISprite m_costIcon = null;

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
            popup.m_costLabel.text = RulesManager.Instance().callbacks.GetDisplayNumber(ItemLogic.GenerateAugmentorUpgradePrice(augmentorItem.level, augmentor.desc));
            popup.m_costIcon.spriteName = "ui_shared_currencyIcon_inGame";
        }

        public void UpgradeButtonClicked()
        {
            if (!CarnageOnlineManager.Instance.Client.SpendCurrency(GameConst.Currency.Soft, ItemLogic.GenerateAugmentorUpgradePrice(m_augmentorItem.level, m_augmentor.desc)))
            {
                GameLogicFunctions.ApplyCostFailPopups(new List<GameLogicFunctions.CostCheckResult> { GameLogicFunctions.CostCheckResult.Not_Enough_Credits });
                return;
            }
            m_augmentor.level++;
            m_augmentorItem.level = m_augmentor.level;
            PopMe();
            EventBus.Instance.Send(new UpgradeAugmentorEventArgs(m_augmentorItem));
            EventBus.Instance.Send(new RefreshPlayerBarEventArgs { AnimateChange = true });
            EventBus.Instance.Send(new OnDisplayingWargearInfo() { wargear = m_wargear, item = m_wargearItem });
        }
    }
}
