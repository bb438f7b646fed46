using System.Runtime.InteropServices;

namespace Steamworks
{
	//-----------------------------------------------------------------------------
	// Purpose: called when attempt at Marking App as part of clan finishes
	//-----------------------------------------------------------------------------
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	[CallbackIdentity(210)]
	public struct AssociateWithClanResult_t
	{
		/// <summary>
		/// Must equal the CallbackIdentity value above (210).
		/// </summary>
		public const int k_iCallback = 210;
		/// <summary>
		/// Field order and Pack = 4 must match the native callback struct, because the data is
		/// marshalled by layout.
		/// </summary>
		public EResult m_eResult; // will be k_EResultOK on success, 
	}
}
