/*
 * Two mock outcomes, Success (0) and Failure (1), used to pick a mock response.
 */
namespace online.client.bootstrap
{
    public enum MockType
    {
        Success = 0,
        Failure = 1
    }
}
