/*
 * A screen that shows the inviting friend's name in a label and, when its launch button is
 * clicked, sends an OnLaunchFireteamClick event on the event bus.
 */
using UnityEngine;

public class FireteamOrCampaignPopup : UIScreen
{
    [SerializeField]
    public UILabel m_fireteamInviteNotificationFriendName = null;

    public void SetFriendName(string friendName)
    {
        m_fireteamInviteNotificationFriendName.text = friendName;
    }

    public void LaunchFireteamButtonClicked()
    {

        OnLaunchFireteamClick evt = new OnLaunchFireteamClick();
        Singleton<EventBus>.Instance.Send<OnLaunchFireteamClick>(evt);

    }
}
