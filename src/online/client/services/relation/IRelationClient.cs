/*
 * Declares client requests to add a relation of a given type to another user, remove a relation by
 * a single id, and fetch all relations of one type.
 */
namespace online.client.services.relation
{
    using online.client.bootstrap;
    using online.common.services.relation;
    
   public interface IRelationClient
   {
       IServiceRequest<RelationAddResponse> Add(long destUserId, long relationTypeId);
       IServiceRequest<RelationRemoveResponse> Remove(long id);
       IServiceRequest<RelationGetAllTypeResponse> GetAllType(long relationTypeId);
   }
}
