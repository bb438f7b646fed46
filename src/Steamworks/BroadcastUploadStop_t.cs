/*
 * Callback payload carrying an upload result. Sequential layout with four-byte packing fixes field
 * order and alignment for marshalling.
 */
using System.Runtime.InteropServices;

namespace Steamworks
{
	//-----------------------------------------------------------------------------
	// Purpose: called when a broadcast session ends
	//-----------------------------------------------------------------------------
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	[CallbackIdentity(4605)]
	public struct BroadcastUploadStop_t
	{
		/// <summary>
		/// Same number as the CallbackIdentity attribute.
		/// </summary>
		public const int k_iCallback = 4605;
		public EBroadcastUploadResult m_eResult;
	}
}
