using System.Collections.Generic;

namespace online.client.bootstrap
{
    /// <summary>
    /// Wrap parameters for a particular call to a service call.
    /// 
    /// A ServerRequest does not have a return value, the concrete ServerRequests
    /// register callback methods that will be invoked if the call is successful
    /// or if it fails.
    /// </summary>
    public interface IRequest 
    {
        /// <summary>
        /// A unique number identifying this request. It is stable until the request is recycled.
        /// </summary>
        long ID { get; }

        /// <summary>
        /// This method is called by the ServerRequestScheduler before the
        /// server request is executed.  Provide any validation to the request...
        /// 
        /// This method should not do any work, just provide valid/invalid feedback
        /// on it's current state.
        /// </summary>
        bool PreExecuteCheck();

        /// <summary>
        /// This method is expected to do all the grunt work.
        /// </summary>
        void Execute();

        /// <summary>
        /// Entry point if something fails in the Http layer
        /// </summary>
        void OnHttpCallFailure(Dictionary<string, string> responseHeaders, int reasonCode, string serverResponseBody = null);
    }

}
