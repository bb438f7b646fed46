using Rules;
using UnityEngine;

/// <summary>
/// Shows one reward being handed out (a star, daily or marketing reward): its name in the rarity's
/// colour, its description and icon. Collecting sends the collect event of that kind of reward.
/// </summary>
public class StarRewardPopup : UIScreen
{
    [SerializeField]
    UILabel m_nameLabel = null;
    [SerializeField]
    UILabel m_descriptionLabel = null;
    [SerializeField]
    UISprite m_icon = null;
    [SerializeField]
    UISprite m_frame = null;
    [SerializeField]
    UISprite m_background = null;
    [SerializeField]
    GameObject m_characterBanner = null;

    StarRewards.Type m_rewardType;

    public void SetRewardData(string rewardName, string description, IconInfo icon, RarityFrameColors rarityColors, int rarity, bool isCharacter, StarRewards.Type rewardType)
    {
        m_rewardType = rewardType;
        m_nameLabel.text = rewardName;
        m_nameLabel.color = rarityColors.GetNameColor(rarity);
        m_descriptionLabel.text = description;
        m_icon.SetIcon(icon);
        m_frame.SetFrameBorder(rarity);
        m_background.color = rarityColors.GetFrameColor(rarity);
        m_characterBanner.SetActive(isCharacter);
    }

    public void CollectButtonClicked()
    {
        if (m_rewardType == StarRewards.Type.DailyReward)
        {
            Singleton<EventBus>.Instance.Send(new OnCollectDailyRewardClick());
        }
        else
        {
            Singleton<EventBus>.Instance.Send(new OnCollectRewardClick());
        }
    }
}
