namespace LeanplumSDK.WebSocketSharp
{
	/// <summary>
	/// Indicates the state of a WebSocket connection.
	/// </summary>
	internal enum WebSocketState : ushort
	{
		/// <summary>
		/// Values 0 to 3 match the browser WebSocket readyState numbering.
		/// </summary>
		CONNECTING = 0,
		OPEN = 1,
		CLOSING = 2,
		CLOSED = 3
	}
}
