/*
 * Runs service requests behind a progress overlay and decides what happens when they fail. Each
 * call is wrapped with a fresh numeric ID and the localisation keys for its error dialog, stored
 * in TrackedRequests, then run. A wrapper removes itself from tracking on success, or on a failure
 * that never reached the server, and the overlay is hidden once no tracked request remains. A
 * failure with a negative status code shows a retry dialog whose button runs the same wrapper
 * again. Any other status code is reported to analytics and sends the app to its reset screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using online.client.bootstrap;
using TalviNia;

public class LucyRequestDispatcher : Singleton<LucyRequestDispatcher>
{
    /// <summary>
    /// Attempts counts runs of one request, which lets RunCall tell the first run from a retry.
    /// </summary>
    private class LucyRequestWrapper
    {
        public LucyRequestWrapper(IServiceRequest req, ulong id, string title, string message)
        {
            Request = req;
            ErrorTitle = title;
            ErrorMessage = message;
            ID = id;
            Attempts = 0;
        }

        public LucyRequestWrapper(ulong id, string title, string message)
        {
            ErrorTitle = title;
            ErrorMessage = message;
            ID = id;
        }

        public IServiceRequest Request { get; protected set; }

        public string ErrorTitle { get; protected set; }

        public string ErrorMessage { get; protected set; }

        public ulong ID { get; protected set; }

        public uint Attempts { get; protected set; }

        public virtual void RunCall()
        {
            ScreenManager.Instance.ShowScreenOverlay<ServerCallInProgressOverlay>();
            // Handlers are attached only on the first run, so retries reuse them instead of
            // stacking more; on a retry, the dialog pushed by OnFail is popped instead.
            if(Attempts == 0)
                Request.WithFailureHandler(OnFail).WithSuccessHandler(OnSuccess);
            else
                ScreenManager.Instance.PopScreen<UIDialogScreen>();
            ++Attempts;
            Request.Execute();
        }

        protected void OnSuccess()
        {
            //End the call
            LucyRequestDispatcher.Instance.OnComplete(this);

            //If we're the last one remove the overlay
            if (LucyRequestDispatcher.Instance.ClearOfAllRequests)
                ScreenManager.Instance.HideScreenOverlay<ServerCallInProgressOverlay>();

            // Compares the request factory's server version with the one recorded at login, as
            // strings; a mismatch after any successful call opens the new-content reset screen.
            if (CarnageOnlineManager.Instance.reqFactory.ServerVersion != CarnageOnlineManager.Instance.ServerLoginTimeVersion.ToString())
            {
                Utilities.GameLogicHelpers.LaunchResetNewContentScreen();
            }

        }

        protected bool OnFail(IRequestInfo failedRequest, int reason, string description = null)
        {
            //If we have an http response code, the error is from the server and we should not retry
            if (failedRequest.HttpStatusCode != null)
            {
                //End the Call
                ScreenManager.Instance.HideScreenOverlay<ServerCallInProgressOverlay>();

                // A negative code leaves the wrapper in TrackedRequests, so the retry button runs
                // it again under the same ID.
                if (failedRequest.HttpStatusCode < 0)//This is coming from us. Retry Possible
                {
                    ScreenManager.Instance.PushScreen<UIDialogScreen>().Setup(
                        LocManager.Instance.GetLocString(ErrorTitle),
                        LocManager.Instance.GetLocString(ErrorMessage),
                        new UIDialogScreen.ButtonParams(LocManager.Instance.GetLocString("retry_id"), UnityEngine.Color.white, RunCall)
                        );
                }
                else//This is coming from server, no retry
                {
                    var eventName= "Server Error";
                    var eventValue= failedRequest.EndpointUrl;
                    var eventMetaData = new Dictionary<string, object>();
                    // The status code always goes into the metadata, and the query string and
                    // server response only when non-empty; the endpoint URL is the event value.
                    eventMetaData.Add ("HTTP Status Code", (object)failedRequest.HttpStatusCode.Value);
                    if(!string.IsNullOrEmpty(failedRequest.QueryString))
                        eventMetaData.Add("Query String",(object)failedRequest.QueryString);
                    if (!string.IsNullOrEmpty(failedRequest.ServerResponse))
                        eventMetaData.Add("Server Response",(object)failedRequest.ServerResponse);
                    TalviNia.Analytics.LeanplumManager.Instance.TrackEvent(eventName, 0.0, eventValue, eventMetaData);
                    Utilities.GameLogicHelpers.LaunchResetAppScreen();
                }
                // Both status-code branches return false to whatever invoked the failure handler.
                return false;
            }
            else//we have no http status code which means the call didn't get to the server
            {
                //So just retry
                //End the call
                LucyRequestDispatcher.Instance.OnComplete(this);

                //If we're the last one remove the overlay
                if (LucyRequestDispatcher.Instance.ClearOfAllRequests)
                    ScreenManager.Instance.HideScreenOverlay<ServerCallInProgressOverlay>();

                // With no status code, the wrapper leaves tracking and the overlay is hidden if it
                // was the last one, before true is returned to the failure handler's caller.
                return true;
            }
        }
    }
    /// <summary>
    /// The base constructor used here leaves the base Request null. The typed Request hides it, and
    /// RunCall is overridden so that only the typed request is wired and executed. The response
    /// itself is discarded, and success handling is shared with the base class.
    /// </summary>
    private class LucyRequestWrapperWithResponse<T> : LucyRequestWrapper
    {
        public LucyRequestWrapperWithResponse(IServiceRequest<T> req, ulong id, string title, string message)
            : base(id, title, message)
        {
            Request = req;
        }

        public new IServiceRequest<T> Request { get; private set; }

        public override void RunCall()
        {
            ScreenManager.Instance.ShowScreenOverlay<ServerCallInProgressOverlay>();
            if(Attempts == 0)
                Request.WithFailureHandler(OnFail).WithSuccessHandler(OnSuccessWithResponse);
            else
                ScreenManager.Instance.PopScreen<UIDialogScreen>();
            ++Attempts;
            Request.Execute();
        }

        private void OnSuccessWithResponse(T response)
        {
            OnSuccess();
        }
    }

    #region Members

    /// <summary>
    /// Starts at 0 and is bumped after each add, so each wrapper gets a distinct key.
    /// </summary>
    ulong NextRequestId;
    Dictionary<ulong, LucyRequestWrapper> TrackedRequests = new Dictionary<ulong, LucyRequestWrapper>();

    #endregion //Members


    public bool ClearOfAllRequests { get { return TrackedRequests.Count == 0; } }
    public int RequestsInProgressCount { get { return TrackedRequests.Count; } }

    #region Public Methods

    public void CallNoResponse(IServiceRequest req,
                          string errorMessage = "lucyDiedInAFireMessage",
                          string errorTitle = "lucyDiedInAFireTitle")
    {
        var wrapper = new LucyRequestWrapper(req, NextRequestId, errorTitle, errorMessage);
        TrackedRequests.Add(NextRequestId, wrapper);
        ++NextRequestId;
        wrapper.RunCall();
    }

    public void Call<T>(IServiceRequest<T> req
                        , string errorMessage = "lucyDiedInAFireMessage"
                        , string errorTitle = "lucyDiedInAFireTitle"
                        , bool removeOverlay = false)
    {
        var wrapper = new LucyRequestWrapperWithResponse<T>(req, NextRequestId, errorTitle, errorMessage);
        TrackedRequests.Add(NextRequestId, wrapper);
        ++NextRequestId;
        wrapper.RunCall();
    }

    #endregion //Public Methods

    #region Callback Methods

    /// <summary>
    /// Removing an ID that is no longer tracked does nothing.
    /// </summary>
    void OnComplete(LucyRequestWrapper req)
    {
        TrackedRequests.Remove(req.ID);
        return;
    }

    #endregion //Callback Methods
}
