/*
 * Builds relation requests: adding a relation of a type to another user, removing one by its id,
 * and listing all relations of a type. Each method only returns the request made by the shared
 * factory. No success handler is attached and nothing is cached here.
 */
using online.client.bootstrap;
using online.client.services.invitation;
using online.common.services.relation;

namespace online.client.services.relation
{
    /// <summary>
    /// Relation calls. A relation that needs the other user's consent goes as an invitation, so the
    /// client works beside the invitation client.
    /// </summary>
    public class RelationClient : AbstractServiceClient, IRelationClient
    {
        public RelationClient(RequestFactory requestFactory, InvitationClient invitationClient) : base(requestFactory)
        {
        }

        public IServiceRequest<RelationAddResponse> Add(long destUserId, long relationTypeId)
        {
            return CreatePostServiceRequest<RelationAddRequest, RelationAddResponse>()
                .WithPostBody(new RelationAddRequest { dest_user_id = destUserId, relationType_id = relationTypeId });
        }

        /// <summary>
        /// Takes the relation's own id, not the other user's id that Add uses.
        /// </summary>
        public IServiceRequest<RelationRemoveResponse> Remove(long id)
        {
            return CreatePostServiceRequest<RelationRemoveRequest, RelationRemoveResponse>()
                .WithPostBody(new RelationRemoveRequest { id = id });
        }

        public IServiceRequest<RelationGetAllTypeResponse> GetAllType(long relationTypeId)
        {
            // Asks by type id alone; no user id goes in the body.
            return CreatePostServiceRequest<RelationGetAllTypeRequest, RelationGetAllTypeResponse>()
                .WithPostBody(new RelationGetAllTypeRequest { relationType_id = relationTypeId });
        }
    }
}
