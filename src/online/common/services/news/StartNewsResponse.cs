namespace online.common.services.news
{
    /// <summary>
    /// The news service's start answer (the game has no news client).
    /// </summary>
    public class StartNewsResponse
    {
    }
}
