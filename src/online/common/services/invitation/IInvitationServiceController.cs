/*
 * Defines invitation result values: an enum of response statuses, string result constants for two
 * admin operations, and the lifecycle states of an invitation.
 */
namespace online.common.services.invitation
{
    public enum InvitationResponseStatus
    {
        Success,
        Failure,
        Failure_NotPending,
        Failure_Expired,
        Failure_AlreadyExists,
        Failure_InvitationOverflow
    }

    /// <summary>
    /// Admin results are strings rather than enum members, and both admin result classes hold the
    /// same two values.
    /// </summary>
    public static class SetUserInvitationPolicyAdminResult
    {
        public const string Success = "Success";
        public const string Failure = "Failure";
    }

    public static class SetUserInvitationLimitsAdminResult
    {
        public const string Success = "Success";
        public const string Failure = "Failure";
    }

    public enum InvitationStatus
    {
        Pending,
        Accepted,
        Rejected,
        Cancelled,
        Expired,
    }
}
