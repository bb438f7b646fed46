/*
 * Defines shared enums for the client platform, account lifecycle status and ApplicationCode, a
 * single numeric code space for results. ApplicationCode is grouped by range: negatives for local
 * HTTP client failures, 200 to 504 matching HTTP statuses, 1000s for sessions, 2000s for form
 * checks, 10000s for accounts, 20000s for third-party account links, then one block per service
 * from 30000 to 80000.
 */
using System.Resources;

namespace online.common
{

    /// <summary>
    /// Unknown is 0, the value any unset ClientType field holds, and the explicit numbers keep each
    /// platform's code stable if members are reordered.
    /// </summary>
    public enum ClientType
    {
        Unknown = 0,
        Editor = 1,
        Ios = 2,
        AndroidEval = 3,
        AndroidGoogle = 4,
        AndroidAmazon = 5,
        AndroidPlayphone = 6,
        Steam = 7,
    }

    /// <summary>
    /// New is 0, so a default-initialized status reads as New rather than as a missing value.
    /// </summary>
    public enum AccountStatus
    {
        New = 0,
        Activated = 1,
        Locked = 2,
        Deactivated = 3,
    }

    /// <summary>
    /// Explicit values let one int carry a transport error, an HTTP status or a service error
    /// without overlap; None (0) is the default.
    /// </summary>
    public enum ApplicationCode
    {
        None = 0,

        #region Http Client

        /// <summary>
        /// Negative values cannot overlap the HTTP status block or any positive service range.
        /// </summary>
        HttpClientError = -100,
        HttpClientUnknownError = -101,
        HttpClientNullOrEmptyServerResponseError = -102,

        #endregion     

        #region Rest API

        /// <summary>
        /// These equal the HTTP status numbers, so a status integer can be cast straight to this
        /// enum. For example, 404 becomes HttpNotFound, while an unlisted status such as 302
        /// becomes an unnamed value that still compares by number.
        /// </summary>
        HttpOk = 200,

        HttpCreated = 201,

        HttpBadRequest = 400,

        HttpUnauthorized = 401,

        HttpForbidden = 403,

        HttpNotFound = 404,

        HttpMethodNotAllowed = 405,

        HttpNotAcceptable = 406,

        HttpRequestTimeout = 408,

        HttpGone = 410,

        HttpServerInternalError = 500,

        HttpServerNotImplemented = 501,

        HttpServerBadGateway = 502,

        HttpServerServiceUnavailable = 503,

        HttpServerGatewayTimeout = 504,

        #endregion

        #region WspNet

        /// <summary>
        /// Session codes start at 1000, above every HTTP status value listed, so the two blocks
        /// never collide.
        /// </summary>
        SessionTokenRequired = 1000,

        SessionTokenInvalid = 1001,

        SessionTokenExpired = 1002,

        SessionRemoved = 1003,

        #endregion

        #region Form Data

        /// <summary>
        /// Form validation codes occupy 2000 to 2010, one per rejected field condition.
        /// </summary>
        FormUserDeviceSecretMustNotBeEmpty = 2000,

        FormUserDeviceSecretLengthInvalid = 2001,

        FormUsernameMustNotBeEmpty = 2002,

        FormEmailMustNotBeEmpty = 2003,

        FormUsernameOrEmailMustNotBeEmpty = 2004,

        FormUsernameLengthInvalid = 2005,

        FormUsernameInvalidCharacters = 2006,

        FormPasswordMustNotBeEmpty = 2007,

        FormPasswordLengthInvalid = 2008,

        FormPasswordNotAllowed = 2009,

        FormOneTimeTokenMustNotBeEmpty = 2010,

        #endregion

        #region Accounts

        AccountsUserDoesNotExists = 10000,

        AccountsNotVerified = 10001,

        AccountsLocked = 10002,

        AccountsDeactivated = 10003,

        AccountsUsernameTaken = 10004,

        AccountsEmailTaken = 10005,

        AccountsEmailDoesNotExists = 10006,

        AccountsEmailInvalid = 10007,

        AccountsInvalidLogin = 10008,

        AccountsChangeInvalidOneTimeToken = 10009,

        AccountsUnauthorizedUpdate = 10010,

        AccountsInvalidAccountSecret = 10011,

        AccountsExternalUserDoesNotExists = 10012,

        AccountsResolveAccountInvalid = 10013,

        AccountsResolveUnauthorized = 10014,
        #endregion

        #region 3rd Party User Management

        /// <summary>
        /// Codes here are not grouped by provider: each provider adds its three codes in turn, and
        /// EmailInvalid and PasswordInvalid sit between them. Because every value is explicit,
        /// source order does not change numbers, but each number must stay unique.
        /// </summary>
        FacebookAccessTokenMustNotBeEmpty = 20000,

        FacebookAccessTokenInvalid = 20001,

        FacebookIdAlreadyLinked = 20002,

        GamecenterIdAlreadyLinked = 20003,

        GoogleplayIdAlreadyLinked = 20004,

        EmailInvalid = 20005,

        PasswordInvalid = 20006,

        TencentWeiboAccessTokenMustNotBeEmpty = 20007,

        TencentWeiboAccessTokenInvalid = 20008,

        TencentWeiboIdAlreadyLinked = 20009,

        TencentQQAccessTokenMustNotBeEmpty = 20010,

        TencentQQAccessTokenInvalid = 20011,

        TencentQQIdAlreadyLinked = 20012,

        SinaWeiboAccessTokenMustNotBeEmpty = 20013,

        SinaWeiboAccessTokenInvalid = 20014,

        SinaWeiboIdAlreadyLinked = 20015,

        Qihoo360AccessTokenMustNotBeEmpty = 20016,

        Qihoo360AccessTokenInvalid = 20017,

        Qihoo360IdAlreadyLinked = 20018,

        SteamAccessTokenMustNotBeEmpty = 20019,

        SteamAccessTokenInvalid = 20020,

        SteamAccessTokenAlreadyLinked = 20021,

        #endregion

        #region Achievements

        /// <summary>
        /// Every service block from here on starts at its multiple of 10000 plus 1, not at the
        /// round number itself.
        /// </summary>
        AchievementDoesNotExists = 30001,

        #endregion

        #region Data Store

        DatastoreIllegalAccess = 40001,

        DatastoreInvalidKey = 40002,

        DatastoreMaximumValueLengthExceeded = 40003,

        #endregion

        #region Matches

        MatchesInvalidMap = 50001,

        MatchesInvalidMatchType = 50002,

        MatchesInvalidMatch = 50003,

        MatchesInvalidMembership = 50004,

        MatchesAlreadyFull = 50005,

        MatchesAlreadyClosed = 50006,

        MatchesReportsCannotSubmitMore = 50007,

        MatchesInvalidReport = 50008,

        MatchesMapNotAllowed = 50009,

        #endregion

        #region Leaderboards

        LeaderboardsInvalidLeaderboard = 60001,

        #endregion

        #region IAP

        IapInvalidProduct = 70001,

        IapInvalidPurchase = 70002,

        #endregion

        #region TOURNAMENTS

        TournamentsNotQualifiedToPlay = 80001,

        TournamentsNotAllowedCountry = 80002,

        TournamentsNotJoinedToRound = 80003,

        TournamentsRoundAlreadyEnded = 80004,

        TournamentsInvalidTournamentIdOrRoundId = 80005,
        #endregion
    }
}
