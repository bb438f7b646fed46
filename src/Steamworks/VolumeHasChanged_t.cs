/*
 * Marshalled callback struct with identity 4002, packed to 4 bytes, holding the new volume as a
 * single float.
 */
using System.Runtime.InteropServices;
namespace Steamworks
{
    [StructLayout(LayoutKind.Sequential, Pack = 4), CallbackIdentity(4002)]
    public struct VolumeHasChanged_t
    {
        public const int k_iCallback = 4002;
        public float m_flNewVolume;
    }
}
