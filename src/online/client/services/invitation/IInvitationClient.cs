/*
 * Invitation client: gets, sends, cancels and sets the status of invitations by id, keeps a local
 * invitation cache, and holds output handlers registered per invitation type name.
 */
using online.client.bootstrap;
using online.common.services.invitation;

namespace online.client.services.invitation
{
    public interface IInvitationClient
    {
        IServiceRequest<InvitationGetResponse> Get();
        IServiceRequest<InvitationSendResponse> Send( long destUserId, long invitationTypeId );
        IServiceRequest<InvitationCancelResponse> Cancel( long invitationId );
        IServiceRequest<InvitationSetStatusResponse> SetStatus( long invitationId, InvitationStatus status );
        /// <summary>
        /// Returns invitations for a given output handler synchronously, instead of building a
        /// service request.
        /// </summary>
        InvitationDTO[] GetInvitationsByClient(IInvitationOutputHandler invitationOutputHandler);
        void AddInvitationOutputHandler(string invitationTypeName, IInvitationOutputHandler outputHandler);

        void UpdateCache(InvitationDTO[] invitations);
    }

    public interface IInvitationOutputHandler
    {
        void HandleInvitationOutput(string invitationHandlerOutput);
    }
}
