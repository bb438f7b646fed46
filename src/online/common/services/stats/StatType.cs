/*
 * Same members and order as StatFuncType, with None at 0; they are separate types, so moving a
 * value between them needs a cast.
 */
namespace online.common.services.stats
{
    public enum StatType
    {
        None,
        Min,
        Max,
        Sum
    }
}
