/*
 * Has the same members in the same order as StatType, with None at 0 in both.
 */
namespace online.common.services.leaderboards
{
    public enum StatFuncType
    {
        None,
        Min,
        Max,
        Sum
    }
}
