/// <summary>
/// The daily login reward popup: its DailyRewardContainer shows the days, claims the reward and
/// pops the popup once the claim has gone through.
/// </summary>
public class DailyRewards_DaysPopup : UIScreen
{
    public DailyRewardContainer dailyRewardContainer;

    public override void Awake()
    {
        base.Awake();
        dailyRewardContainer.parentScreen = this;
    }
}
