/*
 * Named deployment environments with explicit codes from Unknown (0) to Tech (13); because the
 * values are explicit, each code stays the same even if members are reordered.
 */
namespace online.client.bootstrap
{
    public enum EnvironmentType
    {
        Unknown = 0,
        Dev = 1,
        Qa = 2,
        Eval = 3,
        Prod = 4,
        Local = 5,
        Demo = 6,
        Demo2 = 7,
        Demo3 = 8,
        Demo4 = 9,
        Staging = 10,
        Load = 11,
        Content = 12,
        Tech = 13
    }
}
