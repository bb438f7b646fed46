namespace LeanplumSDK.WebSocketSharp
{
	/// <summary>
	/// Indicates the WebSocket frame opcode defined in
	/// <see href="http://tools.ietf.org/html/rfc6455#section-5.2">RFC 6455</see>.
	/// </summary>
	internal enum Opcode : byte
	{
		/// <summary>
		/// Values are the 4-bit frame opcode. 0x3 to 0x7 and 0xB to 0xF are reserved and have no
		/// member here.
		/// </summary>
		CONT = 0x0,
		TEXT = 0x1,
		BINARY = 0x2,
		/// <summary>
		/// Control frames start at 0x8.
		/// </summary>
		CLOSE = 0x8,
		PING = 0x9,
		PONG = 0xa
	}
}
