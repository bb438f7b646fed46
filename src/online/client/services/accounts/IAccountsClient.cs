/*
 * Client for account services: creating users, logging in by account secret, by email or through
 * an external identity provider, linking and unlinking external identities, logout, profile
 * updates, image upload and download, and password reset. Most calls return an IServiceRequest
 * that the caller configures and executes. The client also exposes account state as properties:
 * the login response, account secret, next user id and salt, and external identities.
 */
using online.common;
using common.x.tinyjson;

using online.client.bootstrap;
using online.common.services.accounts;
using online.common.services.social;

using NM1 = common.x.tinyjson.NameMap;

namespace online.client.services.accounts
{
    public interface IAccountsClient
    {
        string nextUserId { get; }
        string nextSalt { get; }
        string accountSecret { get; }
        LoginResponse loginResponse { get; }
        ExternalIdentityDTO[] externalIdentities { get; }

        /// <summary>
        /// Sets per-call authentication from an external provider, user id and token; unlike most
        /// members, it returns no request.
        /// </summary>
        void SetPerCallAuthenticator( Headers.ExternalAuthProvider provider, string uid, string token );
        IServiceRequest<LoginResponse> CreateUser(string countryCode = null);
        IServiceRequest<LoginResponse> CreateUser(string displayName, ExternalAuthentication[] externalAuthentications = null, bool forceMove = false, string countryCode = null);
        IServiceRequest<LoginResponse> Login(string userId, string accountSecret, ExternalAuthentication[] externalAuthentications = null, string countryCode = null);
        IServiceRequest<LoginResponse> LoginByEmail(string email, string password, ExternalAuthentication[] externalAuthentications = null, string countryCode = null);
        IServiceRequest<GetUserResponse> GetUserByEmail(string email, string password);
        IServiceRequest<LinkExternalIdentityResponse> LinkExternalIdentity(
            string displayName, ExternalAuthentication[] externalAuthentications, bool allowMove = false );

        IServiceRequest<UnlinkExternalIdentityResponse> UnlinkExternalIdentity( ExternalIdentityLookup[] ex );

        IServiceRequest<LoginResponse> LoginWithExternalIdentityProvider(
            ExternalIdentityProvider identityProvider, string externalUserId, string authToken, bool createAccountIfNotExists = false, ExternalAuthentication[] externalAuthentications = null, string countryCode = null)
        ;

        /// <summary>
        /// Takes an account secret alongside the provider credentials, which
        /// LoginWithExternalIdentityProvider does not.
        /// </summary>
        IServiceRequest<LoginResponse> ResolveLoginWithExternalIdentityProvider(
            ExternalIdentityProvider provider, string externalUserId, string authToken, string accountSecret, string countryCode = null);

        IServiceRequest Logout();
	    IServiceRequest<UpdateMeResponse> UpdateMe(UpdateMeRequest req);

	    IServiceRequest UploadImage(string imageData);
	    IServiceRequest<DownloadImageResponse> DownloadImage(string[] userIds);
	    IServiceRequest ResetPassword(string email);

        /// <summary>
        /// Records a salt for a user id directly, without returning a request to execute.
        /// </summary>
        void UpdateUserSalt( string userId, string salt );
    }
}
