/*
 * Sends an HTTP POST of a variable number of parameters to a URL and returns nothing to the
 * caller.
 */
namespace Unibill.Impl
{
    public interface IHTTPClient
    {
        void doPost(string url, params PostParameter[] parameters);
    }
}
