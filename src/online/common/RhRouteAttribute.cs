using System;

namespace online.common
{
    /// <summary>
    /// The server route of a request DTO: its path under the server URL, with "{token}" parts that
    /// WithUriToken fills, and its HTTP method. A route that names no method takes the method of the
    /// Create...ServiceRequest call that builds it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class RhRouteAttribute : Attribute
    {
        public RhRouteAttribute(string path, string method = null)
        {
            Path = path;
            Method = method;
        }

        public string Path { get; private set; }

        public string Method { get; private set; }
    }

    /// <summary>
    /// Marks a request DTO whose call needs the session token. IsAdminRequired marks admin-only
    /// routes; AllowExternalAuth lets the call go with the per-call external credentials instead.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class RhAuthenticatedAttribute : Attribute
    {
        public bool IsAdminRequired { get; set; }

        public bool AllowExternalAuth { get; set; }
    }
}
