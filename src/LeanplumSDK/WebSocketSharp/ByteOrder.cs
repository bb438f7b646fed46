namespace LeanplumSDK.WebSocketSharp
{
	/// <summary>
	/// Indicates whether a byte array is sorted in big-endian or little-endian order.
	/// </summary>
	internal enum ByteOrder : byte
	{
		/// <summary>
		/// Backed by byte. LITTLE is 0, the default.
		/// </summary>
		LITTLE = 0,
		BIG = 1
	}
}
