using System;

using online.common;
using online.client.bootstrap;
using online.common.services.healthcheck;

using NVC = System.Collections.Specialized.NameValueCollection;

namespace online.client.services.healthcheck
{
    /// <summary>
    /// Interface provider for the bootstrap client.
    ///
    /// This client is specifically designed to bootstrap the client with needed parameters for
    /// contacting the "global backend server hosts".  As such, it actually keeps track of a set
    /// of potential backend servers.
    ///
    ///
    /// </summary>
    public interface IHealthCheckClient
    {
        HealthCheckResponse HealthCheck { get; }
        /// <summary>
        /// userId is optional and defaults to null.
        /// </summary>
        IServiceRequest<HealthCheckResponse> CheckServerHealth( ClientType clientType, string clientVersion, string userId = null);
    }

    public interface ICdnProvider
    {
        /// <summary>
        /// The CDN is exposed as a plain string.
        /// </summary>
        string CDN { get; }
    }

	public interface IServerDateTimeProvider
	{
		/// <summary>
		/// Nullable, so callers must handle the case where there is no projected server time.
		/// </summary>
		DateTime? ProjectedServerTime {get;}
	}
}
