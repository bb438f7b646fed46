/*
 * Makes invitations equal when their id fields match, so collections keyed by InvitationDTO treat
 * copies with one id as one entry.
 */
using System.Collections.Generic;

using online.common.services.invitation;

public class InvitationComparer : IEqualityComparer<InvitationDTO>
{
    public bool Equals(InvitationDTO first, InvitationDTO second)
    {
        if (first == null || second == null)
        {
            // Any null argument compares unequal, even two nulls.
            return false;
        }
        return first.id == second.id;
    }

    public int GetHashCode(InvitationDTO invite)
    {
        return (string.Empty + invite.id).GetHashCode();
    }
}
