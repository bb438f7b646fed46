namespace online.common
{
    /// <summary>
    /// Reads a request's numeric failure reason as an ApplicationCode.
    /// </summary>
    public static class ApplicationCodeExtensions
    {
        public static ApplicationCode ToApplicationCode(this int reason)
        {
            return (ApplicationCode)reason;
        }
    }
}
