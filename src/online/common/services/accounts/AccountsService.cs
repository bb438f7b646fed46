using System;

namespace online.common.services.accounts
{
    /**
     * Client-side stub for the AccountsService
     */

    /***********************************************
     * Responses
     ***********************************************/

    public class LoginResponse
    {
		/// <summary>
		/// Starting at Undefined means a response whose result was never assigned reads as neither
		/// Success nor a failure, rather than null.
		/// </summary>
		public LoginResponse() { result = Result.Undefined; }
		/** Can use Result class to translate to an error message */
		public string result { get; set; }
		/** Detailed error code for debug and support */
        /** NOTE this only returns if version=2 is requested & the api gateway allows it through */
		public string debugResult { get; set;}
		public string sessionToken { get; set; }
        /** Preferred sessionToken expiry as TimeSpan */
        public System.TimeSpan relativeSessionTokenExpiry { get; set; }
        /** Deprecated sessionToken expiry as DateTime */
		public System.DateTime sessionTokenExpiry { get; set; }
		public UserDTO user { get; set; }
        /** an m-number only available to support */
		public string userId { get; set; }
        public UserDiscovery discovery { get; set; }

		/// <summary>
		/// The result property is a plain string, so it can hold a code not listed here. Compare it
		/// against these constants rather than assuming one of them matched.
		/// </summary>
		public static class Result
		{
			public const string Undefined = "Undefined";
			public const string Success = "Success";

            public const string FailureInvalidLogin = "Failure_Invalid_Login";
            public const string FailureInvalidAccountSecret = "Failure_Invalid_Account_Secret";
            public const string FailureInvalidRHIAuthentication = "Failure_Invalid_RHI_Authentication";
            public const string FailureInvalidFacebookAccessToken = "Failure_Invalid_Facebook_Access_Token";
            public const string FailureInvalidQihoo360AccessToken = "Failure_Invalid_Qihoo360_Access_Token";
            public const string FailureInvalidSinaWeiboAccessToken = "Failure_Invalid_Sina_Weibo_Access_Token";
            public const string FailureInvalidTencentQQAccessToken = "Failure_Invalid_Tencent_QQ_Access_Token";
            public const string FailureInvalidTencentWeiboAccessToken = "Failure_Invalid_Tencent_Weibo_Access_Token";
            public const string FailureInvalidSteamAccessToken = "Failure_Invalid_Steam_Access_Token";
        }
	}

    public class GetUserResponse
    {
		public GetUserResponse() { result = Result.Undefined; }
		/** Can use Result class to translate to an error message */
		public string result { get; set; }
		/** Detailed error code for debug and support */
        /** NOTE this only returns if version=2 is requested & the api gateway allows it through */
		public string debugResult { get; set;}
		public UserDTO user { get; set; }
        /** an m-number only available to support */
		public string userId { get; set; }
        public SaveGameDescription saveGameDesc { get; set; }
        public UserDiscovery discovery { get; set; }

		/// <summary>
		/// These codes share Undefined and Success with the login codes but have their own
		/// failures. Check them against the class of the response received.
		/// </summary>
		public static class Result
		{
			public const string Undefined = "Undefined";
			public const string Success = "Success";

			public const string FailureUnknown = "Failure_Unknown";
			public const string FailureUnauthorized = "Failure_Unauthorized";
		}
	}
}
