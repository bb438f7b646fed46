/*
 * Members mirror RelationBuiltinTypes in the same order, so generic is 0 in both.
 */
namespace online.common.services.invitation
{
    public enum InvitationCoreTypes
    {
        generic,
        Friend,
        Blacklist,
        Group
    }
}
