/*
 * Holds a snapshot of server details and of the calling client, as plain settable properties with
 * no logic.
 */
using System;

namespace online.common.services.healthcheck {

    /// <summary>
    /// A little bit about our server.
    /// </summary>
    public class HealthCheckResponse {

        public DateTime serverTime { get; set; }
        
        public int serverBuildNumber { get; set; }
        
        public string CDN { get; set; }

        public string yourClientType { get; set; }

        /// <summary>
        /// Held as an int while yourClientVersion is a string, so comparing the two needs a
        /// conversion this class does not provide.
        /// </summary>
        public int yourClientTypeMinVersion { get; set; }
        
        public string yourClientVersion { get; set; }
        
        public string clientSupport { get; set; }
        
        public string loginSalt { get; set; }
        
        public string clusterName { get; set; }
        
        public string dbName { get; set; }
        
        public int assetBundleVersion { get; set; }
        
        public int dataBundleVersion { get; set; }
    }
}
