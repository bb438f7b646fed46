/*
 * Callback payload carrying one signature-check result. Sequential layout with four-byte packing
 * fixes its field order and alignment for marshalling.
 */
using System.Runtime.InteropServices;

namespace Steamworks
{
	//-----------------------------------------------------------------------------
	// Purpose: signature check response callback 
	//-----------------------------------------------------------------------------
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	[CallbackIdentity(705)]
	public struct CheckFileSignature_t
	{
		/// <summary>
		/// Same number as the CallbackIdentity attribute above.
		/// </summary>
		public const int k_iCallback = 705;
		public ECheckFileSignature m_eCheckFileSignature;
	}
}
