/*
 * Groups sets Unknown to -1, so TrueTop is 0 and A to K run 1 to 11; a default-initialized Groups
 * value is therefore TrueTop, not Unknown.
 */
namespace online.common.services
{
    public static class Tournaments
    {
        public enum Groups
        {
            Unknown = -1,
            TrueTop,
            A,
            B,
            C,
            D,
            E,
            F,
            G,
            H,
            I,
            J,
            K,
        }
    }
}
