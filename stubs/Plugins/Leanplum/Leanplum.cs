// Stand-in for the Leanplum SDK, written for this project from its callers: not the library's
// code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace LeanplumSDK
{
    /// <summary>
    /// The SDK's entry points, handed on to LeanplumFactory.SDK. No server is reached: Start
    /// succeeds at once with the variables' defaults as their values.
    /// </summary>
    public static class Leanplum
    {
        public delegate void StartHandler(bool success);

        public delegate void VariablesChangedAndNoDownloadsPendingHandler();

        public static event StartHandler Started;

        public static event VariablesChangedAndNoDownloadsPendingHandler VariablesChangedAndNoDownloadsPending;

        public static string LeanplumGcmSenderId
        {
            get { return "leanplum"; }
        }

        public static void SetAppVersion(string version)
        {
            LeanplumFactory.SDK.appVersion = version;
        }

        public static void SetGcmSenderId(string senderId)
        {
            LeanplumFactory.SDK.gcmSenderId = senderId;
        }

        public static void SetAppIdForDevelopmentMode(string appId, string accessKey)
        {
            LeanplumFactory.SDK.appId = appId;
        }

        public static void SetAppIdForProductionMode(string appId, string accessKey)
        {
            LeanplumFactory.SDK.appId = appId;
        }

        public static void SetApiConnectionSettings(string hostName, string servletName, bool useSSL)
        {
        }

        public static void TrackIOSInAppPurchases()
        {
        }

        public static void RegisterForIOSRemoteNotifications()
        {
        }

        /// <summary>
        /// Starts the session: reports success, then every variable's value and that nothing is
        /// left to download.
        /// </summary>
        public static void Start()
        {
            LeanplumSDKObject sdk = LeanplumFactory.SDK;
            sdk.started = true;
            if (Started != null)
            {
                Started(true);
            }
            foreach (Var variable in sdk.variables.Values)
            {
                variable.OnValueChanged();
            }
            if (VariablesChangedAndNoDownloadsPending != null)
            {
                VariablesChangedAndNoDownloadsPending();
            }
        }

        /// <summary>
        /// There is no server, so no content is new.
        /// </summary>
        public static void ForceContentUpdate()
        {
        }

        public static void SetUserId(string userId)
        {
            LeanplumFactory.SDK.userId = userId;
        }

        public static void SetUserAttributes(IDictionary<string, object> value)
        {
            foreach (KeyValuePair<string, object> pair in value)
            {
                LeanplumFactory.SDK.userAttributes[pair.Key] = pair.Value;
            }
        }

        public static void Track(string eventName, double value, string info, IDictionary<string, object> parameters)
        {
            LeanplumFactory.SDK.events.Add(new LeanplumSDKObject.TrackedEvent(eventName, value, info, parameters));
        }

        public static void AdvanceTo(string state, string info, IDictionary<string, object> parameters)
        {
            LeanplumFactory.SDK.state = state;
        }
    }

    /// <summary>
    /// What the SDK keeps for the session: settings, user, variables and the events tracked; the
    /// state advanced to and the events are open to the host.
    /// </summary>
    public abstract class LeanplumSDKObject
    {
        /// <summary>
        /// An event as tracked.
        /// </summary>
        public class TrackedEvent
        {
            public readonly string name;
            public readonly double value;
            public readonly string info;
            public readonly IDictionary<string, object> parameters;

            public TrackedEvent(string name, double value, string info, IDictionary<string, object> parameters)
            {
                this.name = name;
                this.value = value;
                this.info = info;
                this.parameters = parameters != null ? new Dictionary<string, object>(parameters) : null;
            }
        }

        internal string appId;
        internal string appVersion;
        internal string gcmSenderId;
        internal string userId;
        public string state;
        internal bool started;
        internal readonly Dictionary<string, object> userAttributes = new Dictionary<string, object>();
        internal readonly Dictionary<string, Var> variables = new Dictionary<string, Var>();
        public readonly List<TrackedEvent> events = new List<TrackedEvent>();
    }

    /// <summary>
    /// The SDK as run in the editor.
    /// </summary>
    public class LeanplumNative : LeanplumSDKObject
    {
    }

    /// <summary>
    /// The SDK as run on a device.
    /// </summary>
    public class LeanplumAndroid : LeanplumSDKObject
    {
    }

    /// <summary>
    /// The SDK in use (the editor's until one is set).
    /// </summary>
    public static class LeanplumFactory
    {
        private static LeanplumSDKObject sdk;

        public static LeanplumSDKObject SDK
        {
            get
            {
                if (sdk == null)
                {
                    sdk = new LeanplumNative();
                }
                return sdk;
            }
            set
            {
                sdk = value;
            }
        }
    }

    /// <summary>
    /// A variable whose value the server may change.
    /// </summary>
    public abstract class Var
    {
        public delegate void VariableChangedHandler();

        public event VariableChangedHandler ValueChanged;

        internal void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged();
            }
        }

        /// <summary>
        /// Defines the variable with its default value, or returns the one already defined under
        /// that name.
        /// </summary>
        public static Var<T> Define<T>(string name, T defaultValue)
        {
            Dictionary<string, Var> variables = LeanplumFactory.SDK.variables;
            Var existing;
            if (variables.TryGetValue(name, out existing))
            {
                return existing as Var<T>;
            }
            Var<T> variable = new Var<T>(defaultValue);
            variables.Add(name, variable);
            return variable;
        }
    }

    /// <summary>
    /// A variable of type T.
    /// </summary>
    public class Var<T> : Var
    {
        private T mValue;

        internal Var(T defaultValue)
        {
            mValue = defaultValue;
        }

        public T Value
        {
            get { return mValue; }
        }
    }

    /// <summary>
    /// The socket helpers the SDK's live connection uses.
    /// </summary>
    public static class SocketUtilsFactory
    {
        public static ISocketUtils Utils { get; set; }
    }

    /// <summary>
    /// Socket helpers for a machine without network access: none is available.
    /// </summary>
    public class SocketUtils : ISocketUtils
    {
        public bool AreSocketsAvailable
        {
            get { return false; }
        }

        public bool IsDataAvailable(Stream stream)
        {
            return false;
        }

        public Stream CreateNetworkStream(ISocket socket, bool ownsSocket)
        {
            throw new NotSupportedException("No network is reached.");
        }

        public ISocket CreateSocket(IPAddress address)
        {
            throw new NotSupportedException("No network is reached.");
        }

        public ISocketAsyncEventArgs CreateSocketAsyncEventArgs()
        {
            throw new NotSupportedException("No network is reached.");
        }

        public ISocketAsyncEventArgs CreateSocketAsyncEventArgs(EventArgs e)
        {
            throw new NotSupportedException("No network is reached.");
        }

        public ITcpClient CreateTcpClient(string host, int port)
        {
            throw new NotSupportedException("No network is reached.");
        }
    }
}

namespace LeanplumSDK.SocketIOClient
{
    /// <summary>
    /// The kinds of socket.io message.
    /// </summary>
    public enum SocketIOMessageTypes
    {
    }
}

namespace LeanplumSDK.SocketIOClient.Messages
{
    /// <summary>
    /// An event message carried as JSON.
    /// </summary>
    public class JsonEncodedEventMessage
    {
    }
}

namespace LeanplumSDK.WebSocketSharp.Net
{
    /// <summary>
    /// The authentication schemes a listener can ask for.
    /// </summary>
    public enum AuthenticationSchemes
    {
    }

    /// <summary>
    /// A request received by the SDK's listener; no listener runs here.
    /// </summary>
    public class HttpListenerRequest
    {
    }
}
