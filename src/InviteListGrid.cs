/*
 * Grid of invitation rows; it keeps a previous scroll position only when at least five invitations
 * are listed.
 */
using UnityEngine;

using TalviNia;
using online.common.services.invitation;
using online.common.services;

public class InviteListGrid : SingleSelectionContainer<InvitationDTO,InviteEntryState,UIGrid,InvitationComparer>
{
    public override int MinNumberOfItemsForScrolling { get { return 5; } }
    public bool ContainsInviteToUser(UserInfo userInfo)
    {
        // Scans the recipient of every entry, whatever its display type.
        foreach (InvitationDTO invitationDto in m_DataEntries.Keys)
        {
            if (invitationDto.dest_user.id == userInfo.id)
            {
                return true;
            }
        }
        return false;
    }
}
