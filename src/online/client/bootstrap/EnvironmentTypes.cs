namespace online.client.bootstrap
{
    /// <summary>
    /// The backend environment this build is made for.
    /// </summary>
    public static class EnvironmentTypes
    {
        public const EnvironmentType ForThisBuild = EnvironmentType.Dev;
    }
}
