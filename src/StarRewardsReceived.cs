/// <summary>
/// Empty event arguments; the type alone identifies the event.
/// </summary>
public class StarRewardsReceived : System.EventArgs
{
}
