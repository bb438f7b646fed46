/// <summary>
/// Empty event arguments; DailyRewardContainer listens for this type on the EventBus to collect the
/// reward.
/// </summary>
public class OnCollectDailyRewardClick : System.EventArgs
{
}
