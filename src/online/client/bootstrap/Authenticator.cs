/*
 * Holds an external auth provider, user id and token, fixed at construction, and writes them under
 * the three external-auth header names. ServiceRequest calls AddHeaders only for routes marked
 * RhAuthenticated that allow external auth, and only when the factory has an Authenticator.
 */
using System.Collections.Specialized;
using online.common;

namespace online.client.bootstrap
{
    /// <summary>
    /// External credentials sent with each call whose route allows external authentication.
    /// </summary>
    public class Authenticator
    {
        public Authenticator(Headers.ExternalAuthProvider provider, string uid, string token)
        {
            Provider = provider;
            Uid = uid;
            Token = token;
        }

        public Headers.ExternalAuthProvider Provider { get; private set; }

        public string Uid { get; private set; }

        public string Token { get; private set; }

        public void AddHeaders(NameValueCollection headers)
        {
            // The provider goes out as its enum name, and each assignment replaces any earlier
            // value under that header name.
            headers[Headers.XExtAuthProvider] = Provider.ToString();
            headers[Headers.XExtAuthUid] = Uid;
            headers[Headers.XExtAuthToken] = Token;
        }
    }
}
