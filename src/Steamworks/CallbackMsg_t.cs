using System;
using System.Runtime.InteropServices;

namespace Steamworks
{
	// callback notification - A callback has completed
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct CallbackMsg_t
	{
		/// <summary>
		/// Has no CallbackIdentity because it wraps other callbacks. m_iCallback holds a struct's
		/// k_iCallback, for example 705 for CheckFileSignature_t.
		/// </summary>
		public int m_hSteamUser;	// Specific user to whom this callback applies.
		public int m_iCallback;	// Callback identifier.
		/// <summary>
		/// Check m_cubParam against Marshal.SizeOf of the struct m_iCallback selects before reading
		/// m_pubParam as that struct. For BroadcastUploadStart_t that size is 1.
		/// </summary>
		public IntPtr m_pubParam;   // Points to the callback structure
		public int m_cubParam;	// Size of the data pointed to by m_pubParam
	}
}
