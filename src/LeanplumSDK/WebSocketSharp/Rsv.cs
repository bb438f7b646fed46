namespace LeanplumSDK.WebSocketSharp
{
	/// <summary>
	/// Indicates the RSV bit constraint of a WebSocket frame.
	/// </summary>
	/// <remarks>
	/// Basically an extension should define the semantics of non-zero values.
	/// </remarks>
	internal enum Rsv : byte
	{
		/// <summary>
		/// Unless an extension has been negotiated, every RSV bit must be OFF.
		/// </summary>
		OFF = 0,
		ON = 1
	}
}
