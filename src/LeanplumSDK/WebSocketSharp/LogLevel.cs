namespace LeanplumSDK.WebSocketSharp
{
	/// <summary>
	/// Indicates the log level.
	/// </summary>
	internal enum LogLevel
	{
		/// <summary>
		/// Ordered by severity from TRACE 0 to FATAL 5, so a numeric comparison can filter by
		/// threshold.
		/// </summary>
		TRACE,
		DEBUG,
		INFO,
		WARN,
		ERROR,
		FATAL
	}
}
