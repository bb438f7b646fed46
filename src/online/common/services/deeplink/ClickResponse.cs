namespace online.common.services.deeplink
{
    /// <summary>
    /// The deep link service's answer to a click (the game has no deep link client).
    /// </summary>
    public class ClickResponse
    {
    }
}
