/// <summary>
/// Empty event arguments; the type alone identifies the event.
/// </summary>
public class OnLaunchFireteamClick : System.EventArgs
{
}
