/*
 * Defines the data exchanged about relations between users: a RelationDTO links a source and a
 * destination UserInfo under a relation type id, and each request class is paired with the
 * response class of the same prefix. The add, remove and get-all-of-type requests carry RhRoute
 * POST paths and RhAuthenticated. The add and remove responses report a RelationResponseStatus
 * along with the relation concerned, and list results come back as RelationDTO arrays.
 */
namespace online.common.services.relation
{
    /// <summary>
    /// A relation of one user to another, of a relation type (RelationBuiltinTypes).
    /// </summary>
    public class RelationDTO
    {
        public long id { get; set; }
        public long relationType_id { get; set; }
        public UserInfo src_user { get; set; }
        public UserInfo dest_user { get; set; }
    }

    [RhRoute("/relation/add", "POST")]
    [RhAuthenticated]
    public class RelationAddRequest
    {
        /// <summary>
        /// Only the destination user is sent; the request has no field for a source user, unlike
        /// RelationDTO.
        /// </summary>
        public long dest_user_id { get; set; }
        public long relationType_id { get; set; }
    }

    public class RelationAddResponse
    {
        public RelationResponseStatus status { get; set; }
        public RelationDTO relation { get; set; }
    }

    [RhRoute("/relation/remove", "POST")]
    [RhAuthenticated]
    public class RelationRemoveRequest
    {
        public long id { get; set; }
    }

    public class RelationRemoveResponse
    {
        public RelationResponseStatus status { get; set; }
        public RelationDTO deletedRelation { get; set; }
    }

    [RhRoute("/relation/getalltype", "POST")]
    [RhAuthenticated]
    public class RelationGetAllTypeRequest
    {
        public long relationType_id { get; set; }
    }

    public class RelationGetAllTypeResponse
    {
        public RelationDTO[] relations { get; set; }
    }

    /// <summary>
    /// All the user's relations, asked for with the player start.
    /// </summary>
    public class RelationGetAllRequest
    {
    }

    public class RelationGetAllResponse
    {
        public RelationDTO[] relations { get; set; }
    }
}
