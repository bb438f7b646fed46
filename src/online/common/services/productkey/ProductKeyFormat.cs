/*
 * Undefined is 0, the value any unset ProductKeyFormat field holds.
 */
namespace online.common.services.productkey
{
    public enum ProductKeyFormat
    {
        Undefined,
        KeyFormat_5x5,
        KeyFormat_3x5
    }
}
