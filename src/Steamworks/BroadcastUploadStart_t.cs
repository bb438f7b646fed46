/*
 * Callback payload struct with no fields. Sequential layout, four-byte packing and Size = 1 give
 * it a fixed one-byte native size.
 */
using System.Runtime.InteropServices;

namespace Steamworks
{
	//-----------------------------------------------------------------------------
	// Purpose: called when a recording session starts
	//-----------------------------------------------------------------------------
	[StructLayout(LayoutKind.Sequential, Pack = 4, Size = 1)]
	[CallbackIdentity(4604)]
	public struct BroadcastUploadStart_t
	{
		/// <summary>
		/// Matches the CallbackIdentity attribute value above.
		/// </summary>
		public const int k_iCallback = 4604;
	}
}
