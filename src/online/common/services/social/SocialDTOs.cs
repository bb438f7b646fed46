namespace online.common.services.social
{
    /// <summary>
    /// An identity to look up: a provider and the user's id there.
    /// </summary>
    public class ExternalIdentityLookup
    {
        public ExternalIdentityProvider provider { get; set; }
        public string id { get; set; }
    }

    /// <summary>
    /// An identity the server knows, with the user it belongs to.
    /// </summary>
    public class ExternalIdentityDTO
    {
        public ExternalIdentityProvider provider { get; set; }
        public string id { get; set; }
        public UserInfo userInfo { get; set; }
    }

    [RhRoute("/social/reportfriends", "POST")]
    [RhAuthenticated]
    public class ReportFriendsRequest
    {
        public ExternalIdentityLookup[] friends { get; set; }
    }

    /// <summary>
    /// The reported identities that belong to users of the game.
    /// </summary>
    public class UserInfoByExternalIdentityResponse
    {
        public ExternalIdentityDTO[] externalIdentities { get; set; }
    }
}
