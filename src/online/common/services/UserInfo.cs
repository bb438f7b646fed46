using System.Collections.Generic;

namespace online.common.services
{
    /// <summary>
    /// Another user as the social services show them.
    /// </summary>
    public class UserInfo
    {
        public string id { get; set; }
        public string displayName { get; set; }
        public string avatar { get; set; }
        public Dictionary<string, string> meta { get; set; }
    }
}
