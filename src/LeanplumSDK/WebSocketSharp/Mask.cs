namespace LeanplumSDK.WebSocketSharp
{
	/// <summary>
	/// Indicates whether a WebSocket frame is masked or not.
	/// </summary>
	internal enum Mask : byte
	{
		/// <summary>
		/// Values equal the MASK bit. When it is 1, a masking key follows in the frame header.
		/// </summary>
		UNMASK = 0,
		MASK = 1
	}
}
