/*
 * Builds the account service requests and keeps the client's signed-in state: the last successful
 * login response, the account secret it used, the linked external identities, and a pending login
 * salt for one user id. Every login path goes through LoginRequest. Its success handler is the
 * only place that stores the response and pushes the session token into the shared RequestFactory,
 * and Logout's handler clears both. For a salted login, UpdateUserSalt must be called with that
 * same user id before Login builds its request. Methods return the request with its handlers
 * attached and never call Execute themselves, so state changes only when that request later
 * succeeds.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using online.client.bootstrap;
using online.common;
using online.common.services.accounts;
using online.common.services.social;

namespace online.client.services.accounts
{
    /// <summary>
    /// Creates and logs in users. A new device account gets a random account secret made here; a
    /// login by user id sends that secret hashed with the login salt the health check gave for the
    /// user. A successful login keeps its response and hands the session token to the
    /// RequestFactory for the authenticated calls.
    /// </summary>
    public class AccountsClient : AbstractServiceClient, IAccountsClient
    {
        public AccountsClient(RequestFactory requestFactory) : base(requestFactory)
        {
            // Starts empty rather than null so readers can enumerate it before any login; every
            // later assignment also swaps a missing list for an empty array.
            externalIdentities = new ExternalIdentityDTO[0];
        }

        /// <summary>
        /// The last login (or account creation) that succeeded.
        /// </summary>
        public LoginResponse loginResponse { get; private set; }

        public string nextUserId { get; private set; }

        public string nextSalt { get; private set; }

        public string accountSecret { get; private set; }

        public ExternalIdentityDTO[] externalIdentities { get; private set; }

        public void SetPerCallAuthenticator(Headers.ExternalAuthProvider provider, string uid, string token)
        {
            // Stored on the RequestFactory rather than on a single request, so it is not tied to
            // any one call made here.
            requestFactory.Authenticator = new Authenticator(provider, uid, token);
        }

        public void UpdateUserSalt(string userId, string salt)
        {
            // Only one user id and salt pair is held, and a later call replaces it; Login uses the
            // salt only when its user id matches this one.
            nextUserId = userId;
            nextSalt = salt;
        }

        public IServiceRequest<LoginResponse> CreateUser(string countryCode = null)
        {
            // Shorthand for a plain device account: no display name, no external authentications
            // and no forced move.
            return CreateUser(null, null, false, countryCode);
        }

        public IServiceRequest<LoginResponse> CreateUser(string displayName, ExternalAuthentication[] externalAuthentications = null, bool forceMove = false, string countryCode = null)
        {
            // 32 random bytes from the cryptographic generator, which Base64 turns into a
            // 44-character secret; it is sent unhashed and becomes accountSecret only if creation
            // succeeds.
            byte[] secret = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(secret);
            }
            string newSecret = Convert.ToBase64String(secret);
            return LoginRequest<CreateUserRequest>(new CreateUserRequest
            {
                displayName = displayName,
                accountSecret = newSecret,
                countryCode = countryCode,
                forceMove = forceMove,
                externalAuthentications = externalAuthentications
            }, newSecret);
        }

        public IServiceRequest<LoginResponse> Login(string userId, string accountSecret, ExternalAuthentication[] externalAuthentications = null, string countryCode = null)
        {
            // Any other user id gets a null salt, which HashSecret treats as empty, so the hash
            // then covers the secret alone.
            string salt = userId == nextUserId ? nextSalt : null;
            // The plain secret goes along as the second argument so a successful login can
            // remember it in accountSecret; only its hash is in the body.
            return LoginRequest<LoginRequest>(new LoginRequest
            {
                userId = userId,
                secretHash = HashSecret(salt, accountSecret),
                countryCode = countryCode,
                externalAuthentications = externalAuthentications
            }, accountSecret);
        }

        public IServiceRequest<LoginResponse> LoginByEmail(string email, string password, ExternalAuthentication[] externalAuthentications = null, string countryCode = null)
        {
            // Passes no secret, so a successful email login sets accountSecret to null.
            return LoginRequest<LoginRequest>(new LoginRequest
            {
                email = email,
                password = password,
                countryCode = countryCode,
                externalAuthentications = externalAuthentications
            }, null);
        }

        public IServiceRequest<LoginResponse> LoginWithExternalIdentityProvider(ExternalIdentityProvider identityProvider, string externalUserId, string authToken, bool createAccountIfNotExists = false, ExternalAuthentication[] externalAuthentications = null, string countryCode = null)
        {
            // Also passes no secret, so an earlier accountSecret is replaced by null when this
            // login succeeds.
            return LoginRequest<LoginExternalRequest>(new LoginExternalRequest
            {
                externalAuthentication = new ExternalAuthentication { provider = identityProvider, externalUserId = externalUserId, authToken = authToken },
                createAccountIfNotExists = createAccountIfNotExists,
                countryCode = countryCode,
                externalAuthentications = externalAuthentications
            }, null);
        }

        public IServiceRequest<LoginResponse> ResolveLoginWithExternalIdentityProvider(ExternalIdentityProvider provider, string externalUserId, string authToken, string accountSecret, string countryCode = null)
        {
            // Sends the plain secret with the external authentication, without the extra
            // externalAuthentications list, and keeps that secret on success.
            return LoginRequest<LoginExternalRequest>(new LoginExternalRequest
            {
                externalAuthentication = new ExternalAuthentication { provider = provider, externalUserId = externalUserId, authToken = authToken },
                accountSecret = accountSecret,
                countryCode = countryCode
            }, accountSecret);
        }

        public IServiceRequest<GetUserResponse> GetUserByEmail(string email, string password)
        {
            return CreatePostServiceRequest<GetUserRequest, GetUserResponse>()
                .WithPostBody(new GetUserRequest { email = email, password = password });
        }

        public IServiceRequest<LinkExternalIdentityResponse> LinkExternalIdentity(string displayName, ExternalAuthentication[] externalAuthentications, bool allowMove = false)
        {
            // On success the server's list of linked identities replaces the local one, or an
            // empty array if it sent none; UnlinkExternalIdentity updates it the same way.
            return CreatePostServiceRequest<LinkExternalIdentityRequest, LinkExternalIdentityResponse>()
                .WithPostBody(new LinkExternalIdentityRequest { displayName = displayName, externalAuthentications = externalAuthentications, allowMove = allowMove })
                .WithSuccessHandler(resp => externalIdentities = resp.externalIdentities ?? new ExternalIdentityDTO[0]);
        }

        public IServiceRequest<UnlinkExternalIdentityResponse> UnlinkExternalIdentity(ExternalIdentityLookup[] ex)
        {
            return CreatePostServiceRequest<UnlinkExternalIdentityRequest, UnlinkExternalIdentityResponse>()
                .WithPostBody(new UnlinkExternalIdentityRequest { externalIdentities = ex })
                .WithSuccessHandler(resp => externalIdentities = resp.externalIdentities ?? new ExternalIdentityDTO[0]);
        }

        public IServiceRequest Logout()
        {
            // Only the login response and session token are cleared; accountSecret,
            // externalIdentities and the pending salt stay as they were.
            return CreatePostServiceRequest<LogoutRequest>()
                .WithSuccessHandler(() =>
                {
                    loginResponse = null;
                    requestFactory.SessionToken = null;
                });
        }

        public IServiceRequest<UpdateMeResponse> UpdateMe(UpdateMeRequest req)
        {
            return CreatePostServiceRequest<UpdateMeRequest, UpdateMeResponse>()
                .WithPostBody(req)
                .WithSuccessHandler(resp =>
                {
                    // Without a stored login there is nothing to patch, and a response without a
                    // user leaves the stored one untouched.
                    if (resp.user != null && loginResponse != null)
                    {
                        loginResponse.user = resp.user;
                    }
                });
        }

        public IServiceRequest UploadImage(string imageData)
        {
            return CreatePostServiceRequest<UploadImageRequest>()
                .WithPostBody(new UploadImageRequest { imageData = imageData });
        }

        public IServiceRequest<DownloadImageResponse> DownloadImage(string[] userIds)
        {
            return CreatePostServiceRequest<DownloadImageRequest, DownloadImageResponse>()
                .WithPostBody(new DownloadImageRequest { userIds = userIds });
        }

        public IServiceRequest ResetPassword(string email)
        {
            return CreatePostServiceRequest<ResetPasswordRequest>()
                .WithPostBody(new ResetPasswordRequest { email = email });
        }

        /// <summary>
        /// A login that succeeded becomes the current one, with its session token and the external
        /// identities its account has linked; the secret it used becomes accountSecret.
        /// </summary>
        IServiceRequest<LoginResponse> LoginRequest<TReq>(TReq body, string secret)
        {
            return CreatePostServiceRequest<TReq, LoginResponse>()
                .WithPostBody(body)
                .WithSuccessHandler(resp =>
                {
                    // Any other result leaves the previous login, secret, identities and session
                    // token exactly as they were.
                    if (resp.result == LoginResponse.Result.Success)
                    {
                        loginResponse = resp;
                        accountSecret = secret;
                        externalIdentities = resp.discovery.externalIdentities ?? new ExternalIdentityDTO[0];
                        // The token goes to the shared RequestFactory rather than staying in this
                        // client, and stays there until a successful Logout sets it back to null.
                        requestFactory.SessionToken = resp.sessionToken;
                    }
                });
        }

        /// <summary>
        /// Base64 of SHA-256 over the salt and the secret, as UTF-8.
        /// </summary>
        static string HashSecret(string salt, string secret)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // Salt and secret are joined before hashing, with null taken as empty: salt "ab"
                // with secret "cd" hashes the same bytes as "abcd", and a null salt hashes the
                // secret alone.
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes((salt ?? string.Empty) + (secret ?? string.Empty))));
            }
        }
    }
}
