using System.Collections.Generic;
using online.common.services.invitation;

/// <summary>
/// The invitations the user has sent and received, as the player start or the friends screen last
/// had them from the server.
/// </summary>
public class InvitationManager : Singleton<InvitationManager>
{
    public List<InvitationDTO> Invitations = new List<InvitationDTO>();

    public void StartManager(InvitationGetResponse response)
    {
        Invitations = new List<InvitationDTO>(response.invites ?? new InvitationDTO[0]);
    }
}
