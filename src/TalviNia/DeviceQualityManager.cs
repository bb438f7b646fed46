namespace TalviNia
{
    /// <summary>
    /// Holds the graphics settings in force (currentDeviceStats) and answers the systems that
    /// scale their effects, shadows, bloom and texture sizes by them.
    /// </summary>
    public class DeviceQualityManager : Singleton<DeviceQualityManager>
    {
        public DeviceStats currentDeviceStats = new DeviceStats();

        public DeviceStats.VFXQuality VFXQualityLevel()
        {
            return currentDeviceStats.vfxQuality;
        }

        public bool ShadowsEnabled()
        {
            return currentDeviceStats.shadowsEnabled;
        }

        public bool BloomEnabled()
        {
            return currentDeviceStats.bloomEnabled;
        }

        public int CharacterAtlasScaleFactor()
        {
            return currentDeviceStats.characterAtlasScaleFactor;
        }
    }
}
