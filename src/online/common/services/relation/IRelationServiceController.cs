/*
 * Defines relation result values: a status enum for relation responses and string result constants
 * for two admin operations, laid out like the invitation result types.
 */
namespace online.common.services.relation
{
    public enum RelationResponseStatus
    {
        Success,
        Failure,
        Failure_AlreadyExists,
        Failure_AccessDenied,
        Failure_RelationOverflow
    }

    public static class SetUserRelationPolicyAdminResult
    {
        public const string Success = "Success";
        public const string Failure = "Failure";
    }
    
    public static class SetUserRelationLimitsAdminResult
    {
        public const string Success = "Success";
        public const string Failure = "Failure";
    }

}
