/*
 * Event argument types for accepting, declining and revoking a friend invitation, each carrying an
 * id and the invitation record as public fields.
 */
using System;
using online.common.services.invitation;

namespace TalviNia.Patterns.Events
{
    public class OnAcceptFriendInviteClick : EventArgs
    {
        public long Id;
        public InvitationDTO Invitation;
    }

    public class OnDeclineFriendInviteClick : EventArgs
    {
        public long Id;
        public InvitationDTO Invitation;
    }

    public class OnRevokeFriendInviteClick : EventArgs
    {
        public long Id;
        public InvitationDTO Invitation;
    }
}
