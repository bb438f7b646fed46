/*
 * Sends a health check and, on success, keeps the answer along with the device's UTC time at that
 * moment. Those two values let the server's clock be projected forward without asking the server
 * again. When the check names a user, the same success handler passes the answer's login salt to
 * the accounts client. A check made without a user leaves the accounts client untouched.
 */
using System;
using common.x.systemex;
using online.client.bootstrap;
using online.client.services.accounts;
using online.common;
using online.common.services.healthcheck;

namespace online.client.services.healthcheck
{
    /// <summary>
    /// Asks the server whether it takes this client, keeps its answer, and projects the server's
    /// clock from it. A check made for a user hands that user's login salt to the accounts client.
    /// </summary>
    public class HealthCheckClient : AbstractServiceClient, IHealthCheckClient, IServerDateTimeProvider
    {
        readonly IAccountsClient accountsClient;
        readonly IUtcDateTimeProvider utcTimeProvider;
        /// <summary>
        /// Device UTC time when HealthCheck was last set; it keeps its default until the first
        /// successful check.
        /// </summary>
        DateTime checkedAtUtc;

        public HealthCheckClient(IAccountsClient accountsClient, IUtcDateTimeProvider utcTimeProvider, RequestFactory requestFactory)
            : base(requestFactory)
        {
            this.accountsClient = accountsClient;
            this.utcTimeProvider = utcTimeProvider;
        }

        public HealthCheckResponse HealthCheck { get; private set; }

        public DateTime? ProjectedServerTime
        {
            get
            {
                if (HealthCheck == null)
                {
                    return null;
                }
                // Adds the device time passed since the check to the server's reported time. A
                // server time of 12:00:00, received at device 11:59:50 and read at 11:59:55, gives
                // 12:00:05.
                return HealthCheck.serverTime + (utcTimeProvider.UtcNow - checkedAtUtc);
            }
        }

        public IServiceRequest<HealthCheckResponse> CheckServerHealth(ClientType clientType, string clientVersion, string userId = null)
        {
            return CreatePostServiceRequest<HealthCheckRequest, HealthCheckResponse>()
                .WithPostBody(new HealthCheckRequest { clientType = clientType, clientVersion = clientVersion, userId = userId })
                .WithSuccessHandler(resp =>
                {
                    HealthCheck = resp;
                    // Stamped right after the answer is kept, so the projection measures from the
                    // moment the answer arrived.
                    checkedAtUtc = utcTimeProvider.UtcNow;
                    if (userId != null)
                    {
                        accountsClient.UpdateUserSalt(userId, resp.loginSalt);
                    }
                });
        }
    }
}
