/*
 * Builds the popup's list from the client's unattached augmentors whose type matches the chosen
 * slot, one icon per item. A click wires back into Attach, which writes the augmentor into the
 * wargear's slot first. It then pops the screen and sends two events: the attachment itself, then
 * a refresh of the wargear info display.
 */
using online.common.services.itemtx;
using Rules;
using UnityEngine;

namespace carnage.client.unity
{
    /// <summary>
    /// Lists the augmentors the player holds unattached that fit a wargear's empty augmentor slot;
    /// the one picked goes into the slot (AttachAugmentorToWargearArgs, saved with the inventory)
    /// and the popup closes.
    /// </summary>
    public class AttachAugmentorPopup : UIScreen
    {
        [SerializeField]
        UIGrid m_augmentorGrid = null;
        [SerializeField]
        InventoryItemIcon m_augmentorPrefab = null;

        /// <summary>
        /// The wargear item, its instance and the slot index are filled in by Display right after
        /// the screen is pushed; Attach reads all three.
        /// </summary>
        ItemInstanceDTO m_wargearItem;
        WargearInstance m_wargear;
        int m_index;

        public static void Display(ItemInstanceDTO wargearItem, WargearInstance wargear, int index)
        {
            // The screen is pushed before its fields are set, so nothing in the push may rely on
            // m_wargear or m_index yet.
            AttachAugmentorPopup popup = ScreenManager.Instance.PushScreen<AttachAugmentorPopup>();
            popup.m_wargearItem = wargearItem;
            popup.m_wargear = wargear;
            popup.m_index = index;
            // The index must be a valid slot of the wargear's description; an index outside
            // augmentorSlots throws here, before any icon is made.
            string slotType = wargear.desc.augmentorSlots[index].type;
            foreach (ItemInstanceDTO augmentorItem in CarnageOnlineManager.Instance.Client.GetUnattachedAugmentorsOfType(slotType))
            {
                AugmentorInstance augmentor = augmentorItem.CreateAugmentorInstance();
                InventoryItemIcon entry = NGUITools.AddChild(popup.m_augmentorGrid.gameObject, popup.m_augmentorPrefab.gameObject).GetComponent<InventoryItemIcon>();
                // augmentor is a local declared inside the loop, so each icon's click callback
                // keeps the instance built for its own item.
                entry.Setup(augmentor.desc.icon, () => popup.Attach(augmentorItem, augmentor));
            }
            // Layout runs once, after every icon has been added as a child of the grid.
            popup.m_augmentorGrid.Reposition();
        }

        void Attach(ItemInstanceDTO augmentorItem, AugmentorInstance augmentor)
        {
            // The slot is filled in memory before the events go out, so handlers of both events
            // already see the augmentor in place.
            m_wargear.augments[m_index] = augmentor;
            PopMe();
            EventBus.Instance.Send(new AttachAugmentorToWargearArgs(m_wargearItem, m_wargear, augmentorItem, augmentor, m_index));
            EventBus.Instance.Send(new OnDisplayingWargearInfo() { wargear = m_wargear, item = m_wargearItem });
        }
    }
}
