/* -------------------------------------------------------------
 * LeanplumManager.cs:
 * Singleton Utility for connecting to LeanPlumSDK.
 * Used to acces the Leanplum API as well as register new Leanplum Variables to be used across platforms.
 * This is the source documentation and tutorial for the Leanplum unity wrapper.
 * Can be used as a reference to how to interface with the Leanplum Unity wrapper.
 * ------------------------------------------------------------- */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TalviNia.Analytics
{
/**
 * This is the Leanplum Manager/Handler that makes it easy to manager any communication with the Leanplum SaaS/API
 * AddVariable<type>(string varName, type defaultValue) -> creates a variable that is tracked on the server that can be set differently
 *                                                         at any time on the server.
 * 
 * GetVariable(string varName) -> Gets an already created or downloaded variable
 * Initialze() -> Initializes the connection between the application and the SaaS.
 */
public sealed class LeanplumManager : Singleton<LeanplumManager>, IAnalyticsProvider
{

    /*** Constants ***/
    private const int PARAM_MAX_LENGTH = 2048;

    /*** Data Members ***/
    private List<string> exceptions = new List<string>();

    /*** Public Static Variables ***/
    public static Dictionary<string, ILeanplumVariable> variables = new Dictionary<string, ILeanplumVariable>();

    /*** Public Members ***/
    public string appId;
    public string appKey;
    public string appVersion;

    public LeanplumMode mode;

    public bool initialized;
    public bool initializing;


    /*** Methods ***/
    public LeanplumManager(): base() { }


    /**
     * Format: AddVariable<type><VariableName>( string varName, type defaultValue);
     * Finction used to add variables to be declared for server side changes but maintain state across the app.
     * For variables that need to be synchronized throughout the entire app or be changable from the server.
     * Obviously variableName must be unique
     * Example: LPVar<bool> var = AddVariable<bool>("MyBool", true);
     */
    public LeanplumVariable<T> AddVariable<T>(string varName, T defaultValue, Func<DateTime> utcNow = null)
    {
        // Initialize defines every variable in the static dictionary once, so a variable added
        // after that would never be defined with the SDK.
        if (initializing || initialized)
        {
            throw new Exception("Can't add variables after initialize() call.");
        }

        LeanplumVariable<T> v = new LeanplumVariable<T>(varName, defaultValue, OnVariableChanged, utcNow);
        if (!variables.ContainsKey(varName))
        {
            variables.Add(v.name, v);
        }
        else
        {
            // A duplicate name returns the stored entry and discards the new wrapper. If the name
            // was first added with a different T, the as cast gives null.
            v = variables[varName] as LeanplumVariable<T>;
        }

        return v;
    }

    /**
     *  As with any synchronization of variables across devices, you must be responsible for not having collisions or racces to be safe.
     */
    public ILeanplumVariable GetVariable(string varName)
    {
        // initialized becomes true only when the SDK reports variables changed with no downloads
        // pending, so this throws for the whole start-up window.
        if (!initialized) { throw new Exception("Error:  Attempting to get a variable before Leanplum is initialized"); }

        if (!variables.ContainsKey(varName)) { throw new Exception("Error:  Attempting to get a variable that has not been added"); }

        return variables[varName];
    }

    /*
	 * Initializes the connection between Leanplum SaaS and the application itself
	 * void Initialize(string appId, string appKey, string appVersion)
	 * -appId			Your associated application Id from the Leanplum site
	 * -appKey			Your unique key That identifies you as a user and this application.
	 * -appVersion		The version of the application.
	 * -leanPlumMode	Development or Production.
	 * -userId			(Optional) Not used.
	 */
    public void Initialize(string appId, string appKey, string appVersion, LeanplumMode leanPlumMode, string userId = null, bool useAskToAsk = false)
    {
        if (leanPlumMode == LeanplumMode.UNKNOWN)
        {
            throw new NotImplementedException("LeanPlumMode Unknown!");
        }

        if (string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(appKey))
        {
            throw new InvalidOperationException("Invalid Leanplum Setup. Please make sure to enter a valid AppID and a valid Key before starting.");
        }

        // From here on AddVariable refuses new variables. This flag is cleared only when
        // initialized is set.
        initializing = true;
        this.appId = appId;
        this.appKey = appKey;
        this.appVersion = appVersion;

        mode = leanPlumMode;

        // The editor uses the native implementation. Every other platform gets the Android one.
        if (Application.isEditor)
        {
            LeanplumSDK.LeanplumFactory.SDK = new LeanplumSDK.LeanplumNative();
        }
        else
        {
            LeanplumSDK.LeanplumFactory.SDK = new LeanplumSDK.LeanplumAndroid();
        }

        // Keeps this object, and with it the SDK subscriptions and the log hook, alive across
        // scene loads.
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
        LeanplumSDK.SocketUtilsFactory.Utils = new LeanplumSDK.SocketUtils();

        LeanplumSDK.Leanplum.SetAppVersion(appVersion);

        LeanplumSDK.Leanplum.SetGcmSenderId(LeanplumSDK.Leanplum.LeanplumGcmSenderId);

        if (leanPlumMode == LeanplumMode.PRODUCTION)
        {
            LeanplumSDK.Leanplum.SetAppIdForProductionMode(appId, appKey);
        }
        else if (leanPlumMode == LeanplumMode.DEVELOPMENT)
        {
            LeanplumSDK.Leanplum.SetAppIdForDevelopmentMode(appId, appKey);
            LeanplumSDK.Leanplum.SetApiConnectionSettings("www.leanplum.com", "api", false);
        }

        // Variables are defined before Start. RegisterVar does nothing on a second call.
        foreach (var variable in variables.Values)
        {
            variable.RegisterVar();
        }

        // Handlers are attached before Start so the start result and the first variable sync are
        // not missed.
        LeanplumSDK.Leanplum.Started += StartHandler;

        LeanplumSDK.Leanplum.VariablesChangedAndNoDownloadsPending += VariablesChangedAndNoDownloadsPending;

        LeanplumSDK.Leanplum.TrackIOSInAppPurchases();

        // Unity errors and exceptions are forwarded as events from here on. Any that arrive before
        // initialized is true are dropped by TrackEvent.
        Application.logMessageReceived += HandleLog;

        LeanplumSDK.Leanplum.Start();

        // With ask-to-ask, the iOS notification prompt is left to the caller.
        if (!useAskToAsk)
        {
            LeanplumSDK.Leanplum.RegisterForIOSRemoteNotifications();
        }
    }

    /**
     * Debugging function to filter the parameters of the method that threw the exception.
     */
    public static string FilterStackTrace(string stackTrace)
    {
        // Keeps only the text left of '(' on each line and joins the pieces with spaces. Lines
        // without '(' are skipped, and null or empty input gives "". Example: "Foo.Bar (Int32
        // x)\nBaz.Qux ()" becomes "Foo.Bar Baz.Qux".
        if (string.IsNullOrEmpty(stackTrace))
        {
            return string.Empty;
        }

        StringBuilder output = new StringBuilder(255);
        string[] lines = stackTrace.Split('\n');
        foreach (string line in lines)
        {
            int parenIndex = line.IndexOf('(');
            if (parenIndex < 0)
            {
                continue;
            }

            string leftOfParen = line.Substring(0, parenIndex).Trim();
            if (string.IsNullOrEmpty(leftOfParen))
            {
                continue;
            }

            if (output.Length > 0)
            {
                output.Append(' ');
            }

            output.Append(leftOfParen);
        }

        return output.ToString();
    }

    /// <summary>
    /// Returns the lower-case hex MD5 of the UTF-8 input, always 32 characters. It serves only as a
    /// key for spotting repeats.
    /// </summary>
    private string GetMd5Hash(string input)
    {
        MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
        byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(input));
        StringBuilder sBuilder = new StringBuilder();

        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }

        return sBuilder.ToString();
    }

    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error)
        {
            string eventName = type == LogType.Exception ? "App Exception" : "Log Error";

            string scene = Application.loadedLevelName;
            string filteredStackTrace = FilterStackTrace(stackTrace);
            // Message plus filtered trace identify an error, so each pair is reported once per
            // manager lifetime. The hash is recorded even when TrackEvent drops the event before
            // initialization, so such an error is never sent later either.
            string exceptionHash = GetMd5Hash(logString + filteredStackTrace);
            if (!exceptions.Contains(exceptionHash))
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("Message", logString);
                parameters.Add("Stack Trace", filteredStackTrace);
                TrackEvent(eventName, 0, scene, parameters);

                exceptions.Add(exceptionHash);
            }
        }
    }

    /// <summary>
    /// Unhooks the SDK callbacks so the SDK does not call into a destroyed manager.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        LeanplumSDK.Leanplum.Started -= StartHandler;

        LeanplumSDK.Leanplum.VariablesChangedAndNoDownloadsPending -= VariablesChangedAndNoDownloadsPending;

    }

    /**
     * Provides a working implementation of the unique device id.
     */
    public static string GetDeviceID()
    {
        // Tries the advertising id first. Any exception, including running off Android, falls back
        // to android_id from Settings.Secure.
        string deviceId = null;
        try
        {
            AndroidJavaClass client = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = client.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass clientGPS = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
            AndroidJavaObject adInfo = clientGPS.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);

            bool isLimitAdTrackingEnabled = adInfo.Call<bool>("isLimitAdTrackingEnabled");
            // With ad tracking limited, the method returns null and does not fall back.
            if (!isLimitAdTrackingEnabled)
            {
                deviceId = adInfo.Call<string>("getId").ToString();
            }
        }
        catch
        {

            AndroidJavaClass client = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = client.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject resolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass info = new AndroidJavaClass("android.provider.Settings$Secure");
            deviceId = info.CallStatic<string>("getString", resolver, "android_id");
        }
        return deviceId;
    }

    private void StartHandler(bool success)
    {
        if (!success)
        {
            GARLETORDebug.LogError("Leanplum failed to start!");
        }
    }

    /// <summary>
    /// This is the only place initialized becomes true. Until then every tracking call below is
    /// silently skipped, with nothing queued.
    /// </summary>
    private void VariablesChangedAndNoDownloadsPending()
    {
        initialized = true;
        initializing = false;
    }

    private void OnVariableChanged(ILeanplumVariable v)
    {

    }

    public void SetUserAttributes(IDictionary<string, object> value)
    {
        if (initialized)
        {

            // Long strings are cut inside the caller's dictionary itself.
            TruncateDictionaryValues(ref value);

            LeanplumSDK.Leanplum.SetUserAttributes(value);
        }
    }

    public void TrackEvent(string eventName, double value, string info, IDictionary<string, object> parameters)
    {
        if (initialized)
        {

            TruncateDictionaryValues(ref parameters);

            LeanplumSDK.Leanplum.Track(eventName, value, info, parameters);
        }
    }

    /// <summary>
    /// Parameters here are passed without truncation, unlike TrackEvent.
    /// </summary>
    public void AdvanceTo(string state, string info = null, IDictionary<string, object> parameters = null)
    {
        if (initialized)
        {

            LeanplumSDK.Leanplum.AdvanceTo(state, info, parameters);
        }
    }

    public void SetUserId(string userId)
    {
        if (initialized)
        {
            LeanplumSDK.Leanplum.SetUserId(userId);
        }
    }

    public void FlushEvents()
    {
        if (initialized)
        {
            LeanplumSDK.Leanplum.ForceContentUpdate();
        }
    }

    /// <summary>
    /// Cuts string values to at most PARAM_MAX_LENGTH (2048) characters. Example: a 5000-character
    /// value keeps its first 2048. Null values and non-string types are left alone.
    /// </summary>
    private void TruncateDictionaryValues(ref IDictionary<string, object> parameters)
    {
        if (parameters == null)
        {
            return;
        }

        for (int i = 0; i < parameters.Count; ++i)
        {
            // Reads by position because values are replaced inside the loop, which would break a
            // foreach enumerator over the same dictionary.
            KeyValuePair<string, object> param = parameters.ElementAt(i);
            if (param.Value is string)
            {
                string str = param.Value as string;
                parameters[param.Key] = str.Substring(0, Math.Min(str.Length, PARAM_MAX_LENGTH));
            }
        }
    }

	/// <summary>
	/// UNKNOWN makes Initialize throw.
	/// </summary>
	public enum LeanplumMode
	{
		UNKNOWN,
		DEVELOPMENT,
		PRODUCTION
	}

	/// <summary>
	/// </summary>
	/// <description>
	/// We have a decent amount of classes that are defined solely for user facing/ user involving actions. 
	///     
	///     -> LeanplumManager.cs representing the communication layer with the Leanplum Servers.
	///     -> LeanplumVariable<variableType>
    ///     
	/// </description>
	public sealed class LeanplumVariable<T> : ILeanplumVariable
	{
		/*** Data Members ***/
		public bool registered;

		private LeanplumSDK.Var<T> varValue;
        private Func<DateTime> UtcNow;
		private readonly Action<ILeanplumVariable> onChange;

		/*** Constructors ***/
        public LeanplumVariable(string varName, T defaultValue, Action<ILeanplumVariable> onChange, Func<DateTime> utcNow = null)
        {
            name = varName;
            this.defaultValue = defaultValue;
            // A clock can be injected so lastUpdatedOn can be tested.
            UtcNow = utcNow ?? DefaultUtcNow;
            this.onChange = onChange;
            // Stays DateTime.MinValue until the first change notification.
            lastUpdatedOn = new DateTime(); //Default value. Should change on the first value changed event.
        }

		/*** Public Members ***/
		public string name { get; private set; }
		public T defaultValue { get; private set; }		//Note this default value and the latest value could be completely different depending on configurations on the server.
		/// <summary>
		/// Reading value throws until RegisterVar has set varValue.
		/// </summary>
		public T value { get { return varValue.Value; } }
		public string valueString { get { return (varValue != null) ? varValue.Value.ToString() : null; } }
		public string defaultValueString { get { return defaultValue.ToString(); } }
		public DateTime lastUpdatedOn { get; private set; }

        private static DateTime DefaultUtcNow()
        {
            return DateTime.UtcNow;
        }

        private void ValueChangedEvent()
        {
            lastUpdatedOn = UtcNow();
            onChange(this);
        }

		/*
		 * Function to register variable.  Happens automatically when syncronization event happens.
		 * Don't use this on your own.
		 */
		public void RegisterVar()
		{
			if( !registered )
			{
				// int, float and string are parsed into their own types. Any other T is defined as is.
				if (typeof(T) == typeof(int))
				{
					varValue = LeanplumSDK.Var.Define(name, int.Parse(defaultValue.ToString())) as LeanplumSDK.Var<T>;
				}
				else if (typeof(T) == typeof(float))
				{
					varValue = LeanplumSDK.Var.Define(name, float.Parse(defaultValue.ToString())) as LeanplumSDK.Var<T>;
				}
				else if (typeof(T) == typeof(string))
				{
					varValue = LeanplumSDK.Var.Define(name, defaultValue.ToString()) as LeanplumSDK.Var<T>;
				}
				else
				{
					varValue = LeanplumSDK.Var.Define(name, defaultValue);
				}

                varValue.ValueChanged += ValueChangedEvent;
				registered = true;
			}
		}
		// Helper Function
		public override string ToString()
		{
			return (varValue == null) ? string.Format("name:{0} value:null", this.name) :
                (this.varValue.Value == null) ? string.Format("name:{0} value:null", this.name) : 
                string.Format("name:{0} value:{1}", this.name, this.valueString);
		}
	}
}
}
