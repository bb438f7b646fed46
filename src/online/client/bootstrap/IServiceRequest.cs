/*
 * Fluent request builders for service calls. Each With* method and UseHttps returns an
 * IServiceRequest, so configuration calls chain, and Execute then yields an IRequestHandle. The
 * generic variant differs only in typing the success handler, Handle and Execute by TResp. Handles
 * expose an application code, response headers and an IRequestInfo, which records the endpoint,
 * HTTPS choice, query string, headers, raw and decoded server response, status code and outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Collections.Specialized;
using online.common;

namespace online.client.bootstrap {
    public interface IServiceRequest {
        IServiceRequest WithSuccessHandler(Action handler);
        IServiceRequest WithFailureHandler(Func<IRequestInfo, int, string, bool> handler);
        IServiceRequest WithUriToken(string token, object value);
        IServiceRequest WithQueryString(string queryString);
        IServiceRequest WithHeader(string name, string value);
        IServiceRequest UseHttps(UseHttps useHttps);
        IServiceRequest WithPostBody(object o);
        Dictionary<string, object> UriTokens { get; }
        Dictionary<string, string> Headers { get; }
        IRequestHandle Handle { get; }
        IRequestHandle Execute();
    }

    public interface IServiceRequest<TResp> {
        IServiceRequest<TResp> WithSuccessHandler(Action<TResp> handler);
        IServiceRequest<TResp> WithFailureHandler(Func<IRequestInfo, int, string, bool> handler);
        IServiceRequest<TResp> WithUriToken(string token, object value);
        IServiceRequest<TResp> WithQueryString(string queryString);
        IServiceRequest<TResp> WithHeader(string name, string value);
        IServiceRequest<TResp> UseHttps(UseHttps useHttps);
        IServiceRequest<TResp> WithPostBody(object o);
        Dictionary<string, object> UriTokens { get; }
        Dictionary<string, string> Headers { get; }
        IRequestHandle<TResp> Handle { get; }
        IRequestHandle<TResp> Execute();
    }

    /// <summary>
    /// Deriving from IEnumerator lets code step the handle with MoveNext, so a handle can be used
    /// wherever an enumerator is expected.
    /// </summary>
    public interface IRequestHandle : IEnumerator {
        ApplicationCode ApplicationCode { get; }

        IDictionary<string, string> ResponseHeaders { get; }

        IRequestInfo RequestInfo { get; }

        string Description { get; }
    }

    /// <summary>
    /// TResp is covariant (out), so a handle for a derived response type can stand in for a handle
    /// of its base type.
    /// </summary>
    public interface IRequestHandle<out TResp> : IRequestHandle{
        TResp Response { get; }
    }

    public interface IRequestInfo {
        string EndpointUrl { get; }

        UseHttps IsUseHttps { get; }

        string QueryString { get; }

        NameValueCollection Headers { get; }

        byte[] ServerResponseBytes { get; }

        /// <summary>
        /// UTF-8 decoded string of the server response bytes.
        /// </summary>
        string ServerResponse { get; }

        int? HttpStatusCode { get; }

        Dictionary<string, string> ResponseHeaders { get; }

        RequestOutcome Outcome { get; }
    }

    public enum RequestOutcome {
        None, Success, Fail
    }

    public enum UseHttps {
        Always,
        Never,
        Url
    }

    /// <summary>
    /// Retry policy: given every attempted request and the elapsed time, it returns whether to
    /// retry and sets the wait before the next try through the out parameter.
    /// </summary>
    public delegate bool ShouldRetryRequest(IRequestInfo[] attemptedRequests, TimeSpan elapsed, out TimeSpan delay);

    /// <summary>
    /// Scheduling hook that takes an action and the delay after which to run it.
    /// </summary>
    public delegate void ScheduleAction(Action actionToExecute, TimeSpan afterDelay);
}
