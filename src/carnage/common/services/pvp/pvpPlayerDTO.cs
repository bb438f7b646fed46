/*
 * Minimal pvp player record: the user id and its victory points.
 */
namespace carnage.common.services.pvp
{
    public class pvpPlayerDTO
    {
        public long userid { get; set; }
        public long victoryPoint { get; set; }
    }
}
