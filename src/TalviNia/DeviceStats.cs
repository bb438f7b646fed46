namespace TalviNia
{
    /// <summary>
    /// The graphics settings for the device the game runs on: effects quality, shadows, bloom and
    /// the divisor applied to character texture atlases. The options screen changes them.
    /// </summary>
    public class DeviceStats
    {
        /// <summary>
        /// Ordered from lowest to highest, so a lower value drops the effects marked for the
        /// higher ones.
        /// </summary>
        public enum VFXQuality
        {
            off,
            high,
            ultra
        }

        public VFXQuality vfxQuality = VFXQuality.ultra;
        public bool shadowsEnabled = true;
        public bool shadowProjectors = true;
        public bool bloomEnabled = true;
        public int characterAtlasScaleFactor = 1;
    }
}
