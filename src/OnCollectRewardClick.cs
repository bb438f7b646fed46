/// <summary>
/// Empty event arguments; the type alone identifies the event.
/// </summary>
public class OnCollectRewardClick : System.EventArgs
{
}
