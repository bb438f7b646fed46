using System;

namespace online.common.services.healthcheck
{
    /// <summary>
    /// Client Support result enumeration.
    /// </summary>
    public enum ClientSupport
    {
        /// <summary>
        /// Invalid is -1, so ErrorClientTypeNotSupported is 0, Ok is 2 and NeedsUpgrade is 3.
        /// </summary>
        Invalid = -1,
        ErrorClientTypeNotSupported, // the server is not configured with correct Client Type and Client Versions
        ErrorClientTypeUnrecognized, // the client is using a client type not handled by the server (different client type entirely)
        Ok,
        NeedsUpgrade
    }
}
