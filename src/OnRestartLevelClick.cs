/// <summary>
/// Empty event arguments; the type alone identifies the event.
/// </summary>
public class OnRestartLevelClick : System.EventArgs
{
}
