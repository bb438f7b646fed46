/*
 * Holds shared constants: length bounds for user guids, usernames, passwords and group ids, and
 * the HTTP header names the code exchanges. These include custom X- headers for client identity,
 * external auth, sessions, checksums and error details. The nested ExternalAuthProvider enum gives
 * numeric provider codes.
 */
namespace online.common
{
    #region Constraints

    public static class Constraints
    {
        /// <summary>
        /// Each Min/Max pair only records a length bound; nothing in this class checks a value
        /// against it.
        /// </summary>
        public const int MinUserGuidLength = 24;

        public const int MaxUserGuidLength = 64;

        public const int MinUsernameLength = 6;

        public const int MaxUsernameLength = 32;

        public const int MinPasswordLength = 6;

        public const int MaxPasswordLength = 32;

        public const int MinUserGroupIdLength = 1;

        public const int MaxUserGroupIdLength = 64;
    }

    #endregion

    #region Http Constants

    public static class Headers
    {
        public const string UserAgent = "User-Agent";

        public const string AcceptEncoding = "Accept-Encoding";

        public const string ContentEncoding = "Content-Encoding";

        public const string ContentType = "Content-Type";
        
        public const string LastModified = "Last-Modified";
        
        public const string IfModifiedSince = "If-Modified-Since";

        
        public const string XClientType = "X-Client-Type";

        public const string XClientVersion = "X-Client-Version";

        
        /// <summary>
        /// Identifier and header text differ here: XExtAuthProvider is sent as "X-Auth-Provider",
        /// with no "Ext", so search by the string when tracing traffic.
        /// </summary>
        public const string XExtAuthProvider = "X-Auth-Provider";

        public const string XExtAuthUid = "X-Auth-Uid";

        public const string XExtAuthToken = "X-Auth-Token";

        
        public const string XSessionToken = "X-Session-Token";
        
        public const string XSessionExpiry = "X-Session-Expiry";

        public const string XSessionSalt = "X-Session-Salt";

        /// <summary>
        /// The word order also differs: the identifier puts Renew before Session, while the header
        /// text puts it after.
        /// </summary>
        public const string XRenewSessionUid = "X-Session-Renew-Uid";

        public const string XRenewSessionToken = "X-Session-Renew-Token";
        
        public const string XAccountSecret = "X-Account-Secret";

        
        public const string XServerVersion = "X-Server-Version";

        public const string XChecksum = "X-Checksum";

        
        public const string XHttpErrorsMute = "X-Http-Errors-Mute";

        public const string XHttpErrorStatus = "X-Http-Error-Status";

        public const string XHttpErrorReason = "X-Http-Error-Reason";

        public const string XHttpErrorDescription = "X-Http-Error-Description";

        public const string XHttpMethodOverride = "X-Http-Method-Override";

        public const string XHttpDeviceUniqueIdentifier = "X-Device-Unique-Identifier";

        /// <summary>
        /// Values are explicit and skip 2, so each provider keeps a fixed number. A new provider
        /// needs an unused number, and casting to or from ExternalIdentityProvider does not match
        /// providers, because Facebook is 1 here and 3 there.
        /// </summary>
        public enum ExternalAuthProvider
        {
            Carnage = 0,
            Facebook = 1,
            TencentWeibo = 3,
            TencentQQ = 4,
            SinaWeibo = 5,
            Qihoo360 = 6
        }
    }

    #endregion

}
