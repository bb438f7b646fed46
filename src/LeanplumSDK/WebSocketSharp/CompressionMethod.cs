namespace LeanplumSDK.WebSocketSharp
{
	/// <summary>
	/// Indicates the compression method for the WebSocket communication.
	/// </summary>
	internal enum CompressionMethod : byte
	{
		/// <summary>
		/// NONE is 0, so an unset value means no compression.
		/// </summary>
		NONE = 0,
		DEFLATE = 1
	}
}
