using System;
using System.Collections.Generic;
using online.common;

namespace online.client.bootstrap
{
    /// <summary>
    /// Builds the service requests of every client over one server URL and one HTTP provider, and
    /// keeps what the calls share: the device id, the client type and version, the session token of
    /// the logged-in user, the per-call external credentials and the last server version the server
    /// reported.
    /// </summary>
    public class RequestFactory
    {
        public RequestFactory(string deviceUniqueIdentifier, ClientType clientType, string clientVersion, string serverUrl,
            IHttpProvider httpProvider, UnityHttpLogger logger, UseHttps useHttps)
        {
            DeviceUniqueIdentifier = deviceUniqueIdentifier;
            ClientType = clientType;
            ClientVersion = clientVersion;
            ServerUrl = serverUrl;
            HttpProvider = httpProvider;
            Logger = logger;
            UseHttps = useHttps;
        }

        public string DeviceUniqueIdentifier { get; private set; }

        public ClientType ClientType { get; private set; }

        public string ClientVersion { get; private set; }

        public string ServerUrl { get; private set; }

        public IHttpProvider HttpProvider { get; private set; }

        public UnityHttpLogger Logger { get; private set; }

        public UseHttps UseHttps { get; private set; }

        /// <summary>
        /// Sent on authenticated calls; set by the accounts client when a login succeeds.
        /// </summary>
        public string SessionToken { get; set; }

        /// <summary>
        /// Sent on calls whose route allows external authentication.
        /// </summary>
        public Authenticator Authenticator { get; set; }

        /// <summary>
        /// The X-Server-Version of the last response that carried one.
        /// </summary>
        public string ServerVersion { get; private set; }

        public ServiceRequest<TResp> CreateServiceRequest<TReq, TResp>(string defaultMethod)
        {
            return new ServiceRequest<TResp>(this, typeof(TReq), defaultMethod);
        }

        public ServiceRequest CreateServiceRequest<TReq>(string defaultMethod)
        {
            return new ServiceRequest(this, typeof(TReq), defaultMethod);
        }

        internal void OnResponseHeaders(Dictionary<string, string> responseHeaders)
        {
            string version;
            if (responseHeaders.TryGetValue(Headers.XServerVersion, out version))
            {
                ServerVersion = version;
            }
        }
    }
}
