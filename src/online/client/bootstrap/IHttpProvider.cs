using System.Collections.Specialized;

using carnage.common;

namespace online.client.bootstrap
{
    /// <summary>
    /// An http provider is a thin wrapper around a platform-specific http functionality.
    /// The IHttpProvider exposes 15-20 years of knowledge regarding http programming that
    /// we've accumulated by programming clients that contact web endpoints. As such, the
    /// provider will handle 99% of the http programming that client applications will be
    /// faced with.  The pieces to program are pointed out by the comments on this interface.
    /// 
    /// From this interface, we generate mock executables in order to capture pertinent logic
    /// when testing high level client application functionality.
    /// </summary>
    public interface IHttpProvider
    {
        /// <summary>
        /// Make a http get call to a backend server.
        ///
        /// This method must run in a separate thread so that:
        ///     (1) The Unity client doesn't freeze while we're waiting for a server response
        ///     (2) We can make multiple http calls in paralled.
        ///
        /// While the call is being made, all methods on this interface should
        /// block subsequent calls to the UI thread by grabbing a lock.
        ///
        /// Network sensitive information that can be parameterized is placed in a
        /// name,value collection and sent as headers with the http call.
        ///
        /// The contentType parameter should be used to specify whether the data being sent is
        /// url-encoded, json, etc.
        ///
        /// Because these calls block the main UI thread, there are two methods (success and failure)
        /// that will be called when either the call is successful, or has failed for some reason.
        /// These callbacks are set by the calling code.
        /// 
        /// This callback will not be called if the http call in any way fails.
        /// The prolib client has been created with a "mockable" delegate factory that will
        /// successfully create delegate objects that can be custom configured in the IoC container.
        /// You should use this factory in your client code to create delegate objects.
        ///
        /// This call will run on a secondary thread started by the provider instance, so the
        /// callback implementation must serialize thread access to shared objects.
        ///
        /// This call will raise an HttpException if an internal error occurs.
        /// </summary>
        void Get(string url, NameValueCollection headers, string contentType, OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure);

        /// <summary>
        /// Make a http post call to a backend server.
        ///
        /// Required: To reiterate, this method must run in a separate thread so that we can
        /// make multiple http calls in parallel, see Get for example.
        ///
        /// The postBody parameter is be specificed directly since different
        /// call semantics are wanted per post type.  The headers parameter
        /// servers the same purpose as in Get.
        /// </summary>
        void Post(string url, NameValueCollection headers, string contentType, string postBody, OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure);

        /// <summary>
        /// Make an Http Delete call to a backend server.
        ///
        /// Required: Again as you now assume, this must be run on a separate thread so that
        /// other threads won't be blocked while a blocking http call is waiting for a host response.
        ///
        /// The parameters are similar to get and post.
        /// </summary>
        void Delete(string url, NameValueCollection headers, string contentType, OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure);

        /// <summary>
        /// HTTP post message with multipart/form-data encoding
        /// </summary>
        /// <param name="url">URL to post</param>
        /// <param name="headers">POST headers</param>
        /// <param name="formData">form fields/values</param>
        /// <param name="fileUploads">files to upload. Available file streams will be disposed by the client after upload is complete</param>
        /// <param name="onCallSuccess">callback for successful calls</param>
        /// <param name="onCallFailure">callback for failed calls</param>
        void PostMultipartFormData( string url, NameValueCollection headers, NameValueCollection formData, MultipartFileUpload[] fileUploads, OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure );
    }
}
