namespace Unibill.Impl
{
    public enum SamsungAppsMode
    {
        /// <summary>
        /// PRODUCTION is 0, so it is the value of an unset SamsungAppsMode.
        /// </summary>
        PRODUCTION, // The production mode. Make a purchase to a real user.
        ALWAYS_SUCCEED, // The mode for test. The test server immediately gives a successful response to a purchase request.
        ALWAYS_FAIL     // The mode for test. The test server immediately gives a failure response to a purchase request.
    };
}
