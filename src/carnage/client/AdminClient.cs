/*
 * Calls the admin service: CheckVersion wraps the build number in a POST request and returns it
 * unsent, so callers attach handlers and execute it.
 */
using online;
using online.client;
using online.client.bootstrap;
using online.common;
using online.common.services.accounts;
using carnage.client;
using online.client.services.accounts;
using carnage.common.services.admin;

namespace carnage.client {
    public class AdminClient : AbstractServiceClient {

        #region Initialization
        public AdminClient(RequestFactory requestFactory) : base(requestFactory) {}
        #endregion

        public IServiceRequest<CheckVersionResponse> CheckVersion(int buildNumber) {
            CheckVersionRequest req = new CheckVersionRequest() { BuildNumber = buildNumber };

            return CreatePostServiceRequest<CheckVersionRequest, CheckVersionResponse>().WithPostBody(req);
        }
    }
}
