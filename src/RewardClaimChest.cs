/*
 * Shows a reward as a clickable chest: SetReward hides the icon and enables the button, a click
 * opens the chest with a sound, and AnimationComplete, reached through RewardClaimChestAnim, shows
 * the icon and tells the claim popup.
 */
using UnityEngine;
using Audio;
using Rules;

public class RewardClaimChest : RewardInstanceGUI
{
    public GameObject chestClosed;
    public GameObject chestOpening;
    public GameObject rewardIcon;
    [HideInInspector]
    public ClaimPopup claimPopup;

    public override void SetReward(Reward reward, int quantity = 1)
    {
        base.SetReward(reward, quantity);
        rewardIcon.SetActive(false);
        SetState(RewardState.buttonState);
    }

    public override void ButtonClicked()
    {
        // Only the first click acts, since it hides the closed chest.
        if (chestClosed.activeInHierarchy)
        {
            chestClosed.SetActive(false);
            chestOpening.SetActive(true);
            SFXTrigger sfx = RulesManager.Instance().GetByName<SFXTrigger>("aud_ui_genericChestOpen_v1");
            Singleton<AudioManager>.Instance.PlaySFX(sfx, null);
        }
    }

    public void AnimationComplete()
    {
        SetState(RewardState.baseState);
        rewardIcon.SetActive(true);
        if(claimPopup != null)
            claimPopup.ChestOpened();
    }
}
