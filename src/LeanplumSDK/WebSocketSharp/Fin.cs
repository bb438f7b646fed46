namespace LeanplumSDK.WebSocketSharp
{
	/// <summary>
	/// Indicates whether a WebSocket frame is the final frame of a message.
	/// </summary>
	/// <remarks>
	/// It's up to the user layer to determine whether the current frame is the final one or not.
	/// </remarks>
	internal enum Fin : byte
	{
		/// <summary>
		/// Values equal the FIN bit of a frame header: 1 for the final frame, 0 when more frames
		/// follow.
		/// </summary>
		MORE = 0,
		FINAL = 1
	}
}
