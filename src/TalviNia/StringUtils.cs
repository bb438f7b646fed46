namespace TalviNia
{
    /// <summary>
    /// String helpers of the framework; the game names the class (LevelEndPopup's alias) but
    /// calls none of them.
    /// </summary>
    public static class StringUtils
    {
    }
}
