/*
 * Sends invitation requests and keeps, by id, the latest copy of each invitation seen, filled in
 * by their success handlers. A full fetch replaces the cache, while send, cancel and status
 * changes merge in the one invitation they get back. Callers register output handlers under
 * invitation type names. GetInvitationsByClient then picks out the cached invitations whose type
 * maps to a given handler.
 */
using System.Collections.Generic;
using System.Linq;
using online.client.bootstrap;
using online.common.services.invitation;

namespace online.client.services.invitation
{
    /// <summary>
    /// Invitation calls, with a cache of the user's invitations by id. Output handlers are kept by
    /// invitation type name (an InvitationCoreTypes name).
    /// </summary>
    public class InvitationClient : AbstractServiceClient, IInvitationClient
    {
        /// <summary>
        /// Cached invitations by id; a later copy with the same id replaces the earlier one.
        /// </summary>
        readonly Dictionary<long, InvitationDTO> invitations = new Dictionary<long, InvitationDTO>();
        /// <summary>
        /// Handlers by type name, matched against the InvitationCoreTypes name of each invitation's
        /// type id.
        /// </summary>
        readonly Dictionary<string, IInvitationOutputHandler> outputHandlers = new Dictionary<string, IInvitationOutputHandler>();

        public InvitationClient(RequestFactory requestFactory) : base(requestFactory)
        {
        }

        public IServiceRequest<InvitationGetResponse> Get()
        {
            return CreatePostServiceRequest<InvitationGetRequest, InvitationGetResponse>()
                .WithSuccessHandler(resp =>
                {
                    // Cleared first, so invitations missing from the full answer drop out instead
                    // of lingering from earlier fetches.
                    invitations.Clear();
                    UpdateCache(resp.invites);
                });
        }

        public IServiceRequest<InvitationSendResponse> Send(long destUserId, long invitationTypeId)
        {
            return CreatePostServiceRequest<InvitationSendRequest, InvitationSendResponse>()
                .WithPostBody(new InvitationSendRequest { dest_user_id = destUserId, invitationType_id = invitationTypeId })
                .WithSuccessHandler(resp => UpdateCache(resp.invitation));
        }

        public IServiceRequest<InvitationCancelResponse> Cancel(long invitationId)
        {
            return CreatePostServiceRequest<InvitationCancelRequest, InvitationCancelResponse>()
                .WithPostBody(new InvitationCancelRequest { id = invitationId })
                .WithSuccessHandler(resp => UpdateCache(resp.invitation));
        }

        public IServiceRequest<InvitationSetStatusResponse> SetStatus(long invitationId, InvitationStatus status)
        {
            return CreatePostServiceRequest<InvitationSetStatusRequest, InvitationSetStatusResponse>()
                .WithPostBody(new InvitationSetStatusRequest { id = invitationId, status = status })
                .WithSuccessHandler(resp => UpdateCache(resp.invitation));
        }

        public InvitationDTO[] GetInvitationsByClient(IInvitationOutputHandler invitationOutputHandler)
        {
            return invitations.Values.Where(x =>
            {
                IInvitationOutputHandler handler;
                // Turns the type id into an InvitationCoreTypes name. An id with no enum member
                // gives its digits (42 becomes "42"), which matches only a handler registered
                // under that string. Handlers are compared by reference.
                return outputHandlers.TryGetValue(((InvitationCoreTypes)x.invitationType_id).ToString(), out handler) && handler == invitationOutputHandler;
            }).ToArray();
        }

        public void AddInvitationOutputHandler(string invitationTypeName, IInvitationOutputHandler outputHandler)
        {
            // Replaces any handler already registered under the same name; one handler may be
            // registered under several names.
            outputHandlers[invitationTypeName] = outputHandler;
        }

        public void UpdateCache(InvitationDTO[] invitations)
        {
            // A null array is ignored here; null entries are skipped one by one in the private
            // overload.
            if (invitations != null)
            {
                foreach (InvitationDTO invitation in invitations)
                {
                    UpdateCache(invitation);
                }
            }
        }

        void UpdateCache(InvitationDTO invitation)
        {
            if (invitation != null)
            {
                invitations[invitation.id] = invitation;
            }
        }
    }
}
