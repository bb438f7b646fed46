/// <summary>
/// Blocks the screen while a purchase or a code redemption waits for the server.
/// </summary>
public class WaitingScreen : UIScreen
{
}
