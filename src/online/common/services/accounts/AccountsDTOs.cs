using System.Collections.Generic;
using online.common.services.social;

namespace online.common.services.accounts
{
    /// <summary>
    /// A user as the accounts service gives it; meta is the game's own key/value store.
    /// </summary>
    public class UserDTO
    {
        public string id { get; set; }
        public string displayName { get; set; }
        public string email { get; set; }
        public string avatar { get; set; }
        public Dictionary<string, string> meta { get; set; }
    }

    /// <summary>
    /// How the user is found by others: the external identities linked to the account.
    /// </summary>
    public class UserDiscovery
    {
        public ExternalIdentityDTO[] externalIdentities { get; set; }
    }

    public class SaveGameDescription
    {
    }

    /// <summary>
    /// A credential of an external identity provider, sent when creating, logging in or linking.
    /// </summary>
    public class ExternalAuthentication
    {
        public ExternalIdentityProvider provider { get; set; }
        public string externalUserId { get; set; }
        public string authToken { get; set; }
    }

    /// <summary>
    /// A new device account: the client makes the account secret and keeps it.
    /// </summary>
    [RhRoute("/accounts/create", "POST")]
    public class CreateUserRequest
    {
        public string displayName { get; set; }
        public string accountSecret { get; set; }
        public string countryCode { get; set; }
        public bool forceMove { get; set; }
        public ExternalAuthentication[] externalAuthentications { get; set; }
    }

    /// <summary>
    /// Logs in by user id with the account secret hashed with the login salt the health check
    /// gave for that user, or by email and password.
    /// </summary>
    [RhRoute("/accounts/login", "POST")]
    public class LoginRequest
    {
        public string userId { get; set; }
        public string secretHash { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string countryCode { get; set; }
        public ExternalAuthentication[] externalAuthentications { get; set; }
    }

    /// <summary>
    /// Logs in with an external identity provider's credentials; with an account secret it
    /// resolves the identity onto that device account.
    /// </summary>
    [RhRoute("/accounts/loginexternal", "POST")]
    public class LoginExternalRequest
    {
        public ExternalAuthentication externalAuthentication { get; set; }
        public bool createAccountIfNotExists { get; set; }
        public string accountSecret { get; set; }
        public string countryCode { get; set; }
        public ExternalAuthentication[] externalAuthentications { get; set; }
    }

    [RhRoute("/accounts/getuser", "POST")]
    public class GetUserRequest
    {
        public string email { get; set; }
        public string password { get; set; }
    }

    [RhRoute("/accounts/link", "POST")]
    [RhAuthenticated]
    public class LinkExternalIdentityRequest
    {
        public string displayName { get; set; }
        public bool allowMove { get; set; }
        public ExternalAuthentication[] externalAuthentications { get; set; }
    }

    public class LinkExternalIdentityResponse
    {
        public ExternalIdentityDTO[] externalIdentities { get; set; }
    }

    [RhRoute("/accounts/unlink", "POST")]
    [RhAuthenticated]
    public class UnlinkExternalIdentityRequest
    {
        public ExternalIdentityLookup[] externalIdentities { get; set; }
    }

    public class UnlinkExternalIdentityResponse
    {
        public ExternalIdentityDTO[] externalIdentities { get; set; }
    }

    [RhRoute("/accounts/logout", "POST")]
    [RhAuthenticated]
    public class LogoutRequest
    {
    }

    /// <summary>
    /// Stores the user's meta on the server.
    /// </summary>
    [RhRoute("/accounts/updateme", "POST")]
    [RhAuthenticated]
    public class UpdateMeRequest
    {
        public Dictionary<string, string> meta { get; set; }
    }

    public class UpdateMeResponse
    {
        public UserDTO user { get; set; }
    }

    [RhRoute("/accounts/uploadimage", "POST")]
    [RhAuthenticated]
    public class UploadImageRequest
    {
        public string imageData { get; set; }
    }

    [RhRoute("/accounts/downloadimage", "POST")]
    [RhAuthenticated]
    public class DownloadImageRequest
    {
        public string[] userIds { get; set; }
    }

    /// <summary>
    /// The users' pictures as base64 image data (null for a user with none).
    /// </summary>
    public class DownloadImageResponse
    {
        public class UserImage
        {
            public string id { get; set; }
            public string imageData { get; set; }
        }

        public UserImage[] images { get; set; }
    }

    [RhRoute("/accounts/resetpassword", "POST")]
    public class ResetPasswordRequest
    {
        public string email { get; set; }
    }
}
