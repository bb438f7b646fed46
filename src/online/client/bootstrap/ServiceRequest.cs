/*
 * Requests are built by chained With* calls that fill tokens, headers, query string and body.
 * Execute then resets the outcome, builds the URL and headers, and hands the call to the factory's
 * HTTP provider with OnHttpCallSuccess and OnHttpCallFailure as callbacks. Both callbacks first
 * record the answer through Answer, then either decode and run success handlers, or go to Fail.
 * The generic subclass overrides Decode to bind the body to TResp and wraps typed success handlers
 * so they receive it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using common.x.tinyjson;
using online.common;

namespace online.client.bootstrap
{
    /// <summary>
    /// One call to a service route. The route and method come from the request DTO's RhRoute
    /// attribute, the session token goes with routes marked RhAuthenticated, and the body is the
    /// post body encoded as JSON. The HTTP provider answers on the main thread; the success handlers
    /// then run in the order they were added, or on failure every failure handler runs (a failure
    /// no handler returns true for is logged as unhandled). The request is its own handle: a
    /// coroutine that yields it waits until the call is over. Execute may be called again to retry.
    /// </summary>
    public class ServiceRequest : IServiceRequest, IRequest, IRequestInfo, IRequestHandle
    {
        /// <summary>
        /// The counter is shared by every request and incremented atomically, so IDs are unique
        /// within the process and start at 1.
        /// </summary>
        static long nextId;

        protected readonly RequestFactory factory;
        readonly RhRouteAttribute route;
        readonly RhAuthenticatedAttribute authentication;
        readonly string method;
        readonly List<Action> successHandlers = new List<Action>();
        readonly List<Func<IRequestInfo, int, string, bool>> failureHandlers = new List<Func<IRequestInfo, int, string, bool>>();
        object postBody;
        UseHttps useHttps;
        bool done;

        public ServiceRequest(RequestFactory factory, Type requestType, string defaultMethod)
        {
            this.factory = factory;
            route = (RhRouteAttribute)Attribute.GetCustomAttribute(requestType, typeof(RhRouteAttribute));
            if (route == null)
            {
                // A request type without RhRoute can't be sent, so construction throws at once.
                throw new ArgumentException(requestType.Name + " has no RhRoute");
            }
            authentication = (RhAuthenticatedAttribute)Attribute.GetCustomAttribute(requestType, typeof(RhAuthenticatedAttribute));
            // The route's own method wins over the default; upper-casing lets "post" match the
            // comparisons in Execute.
            method = (route.Method ?? defaultMethod).ToUpperInvariant();
            // The HTTPS preference is copied from the factory here, so later factory changes don't
            // reach this request unless UseHttps is called.
            useHttps = factory.UseHttps;
            ID = System.Threading.Interlocked.Increment(ref nextId);
            UriTokens = new Dictionary<string, object>();
            Headers = new Dictionary<string, string>();
            // Response headers are matched without regard to case; caller-added request headers
            // use the default comparer.
            ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        #region Builder

        /// <summary>
        /// Each key is replaced literally in the route path, so a caller passes "{id}" with 42 to
        /// turn "/x/{id}" into "/x/42".
        /// </summary>
        public Dictionary<string, object> UriTokens { get; private set; }

        public Dictionary<string, string> Headers { get; private set; }

        public string QueryString { get; private set; }

        public IServiceRequest WithSuccessHandler(Action handler)
        {
            successHandlers.Add(handler);
            return this;
        }

        public IServiceRequest WithFailureHandler(Func<IRequestInfo, int, string, bool> handler)
        {
            failureHandlers.Add(handler);
            return this;
        }

        public IServiceRequest WithUriToken(string token, object value)
        {
            UriTokens[token] = value;
            return this;
        }

        public IServiceRequest WithQueryString(string queryString)
        {
            QueryString = queryString;
            return this;
        }

        public IServiceRequest WithHeader(string name, string value)
        {
            Headers[name] = value;
            return this;
        }

        public IServiceRequest UseHttps(UseHttps useHttps)
        {
            this.useHttps = useHttps;
            return this;
        }

        public IServiceRequest WithPostBody(object o)
        {
            postBody = o;
            return this;
        }

        public IRequestHandle Handle { get { return this; } }

        public IRequestHandle Execute()
        {
            ((IRequest)this).Execute();
            return this;
        }

        #endregion

        #region IRequest

        public long ID { get; private set; }

        public bool PreExecuteCheck()
        {
            // The check runs on the full URL, query string included, so a '{' left there also
            // fails it.
            return BuildUrl().IndexOf('{') < 0;
        }

        void IRequest.Execute()
        {
            // All result state is cleared so Execute can run again on the same object for a retry.
            done = false;
            Outcome = RequestOutcome.None;
            HttpStatusCode = null;
            ServerResponseBytes = null;
            ResponseHeaders.Clear();
            ApplicationCode = ApplicationCode.None;

            EndpointUrl = BuildUrl();
            if (!PreExecuteCheck())
            {
                // An unfilled token fails at once: failure handlers run and done is set before
                // Execute returns, and no HTTP call is made.
                Fail(null, ApplicationCode.HttpClientError, "unfilled token in " + EndpointUrl);
                return;
            }
            RequestHeaders = BuildHeaders();
            factory.Logger.Log(Description);
            // GET and DELETE send no body. Any other method posts the JSON body, or "{}" when no
            // body was given.
            if (method == "GET")
            {
                factory.HttpProvider.Get(EndpointUrl, RequestHeaders, "application/json", OnHttpCallSuccess, OnHttpCallFailure);
            }
            else if (method == "DELETE")
            {
                factory.HttpProvider.Delete(EndpointUrl, RequestHeaders, "application/json", OnHttpCallSuccess, OnHttpCallFailure);
            }
            else
            {
                // The body is encoded with default options, so it carries type hints where needed
                // and ISO dates.
                string body = postBody == null ? "{}" : Json.ToJson(postBody);
                factory.HttpProvider.Post(EndpointUrl, RequestHeaders, "application/json", body, OnHttpCallSuccess, OnHttpCallFailure);
            }
        }

        string BuildUrl()
        {
            string path = route.Path;
            foreach (KeyValuePair<string, object> token in UriTokens)
            {
                // Token values are escaped as URI data, so "a b" goes into the path as "a%20b".
                path = path.Replace(token.Key, Uri.EscapeDataString(Convert.ToString(token.Value, CultureInfo.InvariantCulture)));
            }
            // The server URL's trailing slash is trimmed and the route path is appended, so the
            // path must begin with '/', as in "/pvpcreatematch".
            string url = factory.ServerUrl.TrimEnd('/') + path;
            // Only the scheme is swapped to match Always or Never; any other setting leaves the
            // scheme as the server URL gives it.
            if (useHttps == bootstrap.UseHttps.Always && url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                url = "https://" + url.Substring("http://".Length);
            }
            else if (useHttps == bootstrap.UseHttps.Never && url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                url = "http://" + url.Substring("https://".Length);
            }
            if (!string.IsNullOrEmpty(QueryString))
            {
                // A leading '?' is trimmed first, so "a=1" and "?a=1" both yield a single '?'.
                url += "?" + QueryString.TrimStart('?');
            }
            return url;
        }

        NameValueCollection BuildHeaders()
        {
            NameValueCollection headers = new NameValueCollection();
            // Header order matters: client identity first, then the session token, then external
            // auth, then caller headers. Caller headers come last, so they override any of the
            // others.
            headers[online.common.Headers.XClientType] = factory.ClientType.ToString();
            headers[online.common.Headers.XClientVersion] = factory.ClientVersion;
            // The session token is sent only for authenticated routes and only when the factory
            // holds a non-empty one.
            if (authentication != null && !string.IsNullOrEmpty(factory.SessionToken))
            {
                headers[online.common.Headers.XSessionToken] = factory.SessionToken;
            }
            if (authentication != null && authentication.AllowExternalAuth && factory.Authenticator != null)
            {
                factory.Authenticator.AddHeaders(headers);
            }
            foreach (KeyValuePair<string, string> header in Headers)
            {
                headers[header.Key] = header.Value;
            }
            return headers;
        }

        void OnHttpCallSuccess(Dictionary<string, string> responseHeaders, int httpStatusCode, byte[] serverResponseBody)
        {
            // The answer is recorded before decoding, so status, body and headers are available to
            // failure handlers when decoding throws.
            Answer(responseHeaders, httpStatusCode, serverResponseBody);
            try
            {
                Decode();
            }
            catch (Exception e)
            {
                // A decode error becomes a failure: an empty or null body gives the empty-response
                // code, and anything else gives the unknown-error code.
                Fail(httpStatusCode, serverResponseBody == null || serverResponseBody.Length == 0
                    ? ApplicationCode.HttpClientNullOrEmptyServerResponseError : ApplicationCode.HttpClientUnknownError, e.Message);
                return;
            }
            // On success the HTTP status doubles as the application code, so a 200 answer reports
            // 200.
            Complete(RequestOutcome.Success, (ApplicationCode)httpStatusCode);
            try
            {
                // Handlers run over a copy, so a handler that adds handlers does not break the
                // loop; the new ones don't run this time.
                foreach (Action handler in successHandlers.ToArray())
                {
                    handler();
                }
            }
            finally
            {
                // done is set in finally, so a throwing handler still ends any wait on the handle
                // while the exception goes on to the caller.
                done = true;
            }
        }

        public void OnHttpCallFailure(Dictionary<string, string> responseHeaders, int reasonCode, string serverResponseBody = null)
        {
            Answer(responseHeaders, reasonCode, serverResponseBody == null ? null : Encoding.UTF8.GetBytes(serverResponseBody));
            // The server may name an application code for the failure; otherwise the HTTP status
            // (or the provider's negative client code) is the reason.
            string reason;
            int code;
            if (!ResponseHeaders.TryGetValue(online.common.Headers.XHttpErrorReason, out reason) || !int.TryParse(reason, out code))
            {
                code = reasonCode;
            }
            string description;
            if (!ResponseHeaders.TryGetValue(online.common.Headers.XHttpErrorDescription, out description))
            {
                // Without a description header, the body text, possibly null, serves as the
                // description.
                description = serverResponseBody;
            }
            // HttpStatusCode keeps the raw reason code, while the application code may come from
            // the server's header.
            Fail(reasonCode, (ApplicationCode)code, description);
        }

        void Answer(Dictionary<string, string> responseHeaders, int httpStatusCode, byte[] body)
        {
            HttpStatusCode = httpStatusCode;
            ServerResponseBytes = body;
            if (responseHeaders != null)
            {
                foreach (KeyValuePair<string, string> header in responseHeaders)
                {
                    ResponseHeaders[header.Key] = header.Value;
                }
            }
            // The factory sees the merged response headers on every answer, success and failure
            // alike.
            factory.OnResponseHeaders(ResponseHeaders);
        }

        /// <summary>
        /// Decodes the answer; an untyped request ignores it.
        /// </summary>
        protected virtual void Decode()
        {
        }

        void Complete(RequestOutcome outcome, ApplicationCode applicationCode)
        {
            Outcome = outcome;
            ApplicationCode = applicationCode;
        }

        void Fail(int? httpStatusCode, ApplicationCode applicationCode, string description)
        {
            HttpStatusCode = httpStatusCode;
            Complete(RequestOutcome.Fail, applicationCode);
            try
            {
                bool handled = false;
                foreach (Func<IRequestInfo, int, string, bool> handler in failureHandlers.ToArray())
                {
                    // The non-short-circuit |= means every handler runs, even after one has
                    // already claimed the failure.
                    handled |= handler(this, (int)applicationCode, description);
                }
                if (!handled)
                {
                    factory.Logger.LogError(Description + " failed: " + applicationCode + " (" + httpStatusCode + ") " + description);
                }
            }
            finally
            {
                done = true;
            }
        }

        #endregion

        #region IRequestInfo and IRequestHandle

        public string EndpointUrl { get; private set; }

        public UseHttps IsUseHttps { get { return useHttps; } }

        public NameValueCollection RequestHeaders { get; private set; }

        /// <summary>
        /// Through IRequestInfo, Headers means the full header collection that was sent, not the
        /// caller-added dictionary.
        /// </summary>
        NameValueCollection IRequestInfo.Headers { get { return RequestHeaders; } }

        public byte[] ServerResponseBytes { get; private set; }

        public string ServerResponse
        {
            // The body is decoded as UTF-8 on every read; it is null when no body was recorded.
            get { return ServerResponseBytes == null ? null : Encoding.UTF8.GetString(ServerResponseBytes); }
        }

        public int? HttpStatusCode { get; private set; }

        public Dictionary<string, string> ResponseHeaders { get; private set; }

        IDictionary<string, string> IRequestHandle.ResponseHeaders { get { return ResponseHeaders; } }

        public RequestOutcome Outcome { get; private set; }

        public ApplicationCode ApplicationCode { get; private set; }

        public IRequestInfo RequestInfo { get { return this; } }

        public string Description { get { return method + " " + EndpointUrl; } }

        public object Current { get { return null; } }

        /// <summary>
        /// done starts false, so the handle reads as in progress until a call has ended through
        /// success or Fail. A coroutine yielding it keeps waiting until then.
        /// </summary>
        public bool MoveNext()
        {
            return !done;
        }

        public void Reset()
        {
        }

        #endregion
    }

    /// <summary>
    /// A service request whose answer is decoded into a TResp and handed to the success handlers.
    /// </summary>
    public class ServiceRequest<TResp> : ServiceRequest, IServiceRequest<TResp>, IRequestHandle<TResp>
    {
        public ServiceRequest(RequestFactory factory, Type requestType, string defaultMethod)
            : base(factory, requestType, defaultMethod)
        {
        }

        public TResp Response { get; private set; }

        public IServiceRequest<TResp> WithSuccessHandler(Action<TResp> handler)
        {
            // The typed handler reads Response only when it runs, after Decode has set it. Typed
            // and untyped handlers share one list, so their order is kept.
            base.WithSuccessHandler(() => handler(Response));
            return this;
        }

        /// <summary>
        /// These re-declarations return the typed interface, so a chain started on a typed request
        /// keeps its typed WithSuccessHandler.
        /// </summary>
        public new IServiceRequest<TResp> WithFailureHandler(Func<IRequestInfo, int, string, bool> handler)
        {
            base.WithFailureHandler(handler);
            return this;
        }

        public new IServiceRequest<TResp> WithUriToken(string token, object value)
        {
            base.WithUriToken(token, value);
            return this;
        }

        public new IServiceRequest<TResp> WithQueryString(string queryString)
        {
            base.WithQueryString(queryString);
            return this;
        }

        public new IServiceRequest<TResp> WithHeader(string name, string value)
        {
            base.WithHeader(name, value);
            return this;
        }

        public new IServiceRequest<TResp> UseHttps(UseHttps useHttps)
        {
            base.UseHttps(useHttps);
            return this;
        }

        public new IServiceRequest<TResp> WithPostBody(object o)
        {
            base.WithPostBody(o);
            return this;
        }

        public new IRequestHandle<TResp> Handle { get { return this; } }

        public new IRequestHandle<TResp> Execute()
        {
            base.Execute();
            return this;
        }

        protected override void Decode()
        {
            // A missing body reaches FromJson as null and an empty one throws "unexpected end".
            // OnHttpCallSuccess catches either and fails with the empty-response code.
            Response = Json.FromJson<TResp>(ServerResponse);
        }
    }
}
