namespace online.common.services.healthcheck
{
    /// <summary>
    /// Asks whether the server takes this client; with a user id the answer carries that user's
    /// login salt.
    /// </summary>
    [RhRoute("/healthcheck", "POST")]
    public class HealthCheckRequest
    {
        public ClientType clientType { get; set; }
        public string clientVersion { get; set; }
        public string userId { get; set; }
    }
}
