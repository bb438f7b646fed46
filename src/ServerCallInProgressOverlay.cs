/// <summary>
/// The overlay that blocks input while server calls are in flight.
/// </summary>
public class ServerCallInProgressOverlay : UIScreen
{
}
