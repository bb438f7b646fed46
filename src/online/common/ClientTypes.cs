/*
 * Chooses a ClientType from Unity's Application state, checking for the editor before looking at
 * the platform.
 */
using UnityEngine;

namespace online.common
{
    /// <summary>
    /// The client type this build reports to the server, from the platform it runs on.
    /// </summary>
    public static class ClientTypes
    {
        public static ClientType ForThisBuild
        {
            get
            {
                // Checked first, so a run inside the editor reports Editor before the platform
                // switch is reached.
                if (Application.isEditor)
                {
                    return ClientType.Editor;
                }
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        return ClientType.Ios;
                    case RuntimePlatform.Android:
                        return ClientType.AndroidGoogle;
                    case RuntimePlatform.WindowsPlayer:
                    case RuntimePlatform.OSXPlayer:
                    case RuntimePlatform.LinuxPlayer:
                        // All three desktop players report Steam; any platform not listed falls
                        // through to Unknown.
                        return ClientType.Steam;
                    default:
                        return ClientType.Unknown;
                }
            }
        }
    }
}
