/*
 * Holds the built-in relation kinds, numbered from generic at 0, and a "relation" tag constant
 * used with invitations.
 */
namespace online.common.services.relation
{
    public enum RelationBuiltinTypes
    {
        generic,
        Friend,
        Blacklist,
        Group
    }

    public static class RelationInvitationConsts
    {
        public const string TagValue = "relation";
    }
}
