/// <summary>
/// Restores the campaign refresh cooldown timestamp from session data on wake, saves it back on
/// destroy, and deactivates the widget when the online manager reports no login.
/// </summary>
public class CampaignRefreshWidget : CooldownWidget {
    public override void Awake() {
        SetCooldownTimeStamp(Singleton<GameManager>.Instance.SessionData.cooldowns.campaignRefreshCooldown);

        base.Awake();

        if (!CarnageOnlineManager.Instance.IsLoggedIn()) {
            gameObject.SetActive(false);
            return;
        }
    }

    protected override void OnInvoke() {
        base.OnInvoke();
    }

    private void OnFriendsDataUpdated() {
        OnInvokeSuccessful();
    }

    void OnDestroy() {
        Singleton<GameManager>.Instance.SessionData.cooldowns.campaignRefreshCooldown = m_cooldownTimeStamp;
    }
}
