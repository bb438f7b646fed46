/*
 * Defines the invitation messages. Each request names its POST route and requires authentication.
 * Each send, cancel or status-change response carries an outcome status and the affected
 * invitation, which the invitation client merges into its cache.
 */
namespace online.common.services.invitation
{
    /// <summary>
    /// An invitation from one user to another, of an invitation type (InvitationCoreTypes).
    /// </summary>
    public class InvitationDTO
    {
        public long id { get; set; }
        public long invitationType_id { get; set; }
        public UserInfo src_user { get; set; }
        public UserInfo dest_user { get; set; }
        /// <summary>
        /// Where the invitation stands, as an InvitationStatus. This is separate from the
        /// InvitationResponseStatus that responses give for the call itself.
        /// </summary>
        public InvitationStatus status { get; set; }
    }

    /// <summary>
    /// The invitations sent by and to the user; asked for alone or with the player start.
    /// </summary>
    [RhRoute("/invitation/get", "POST")]
    [RhAuthenticated]
    public class InvitationGetRequest
    {
    }

    public class InvitationGetResponse
    {
        /// <summary>
        /// All invitations in the answer; the invitation client replaces its whole cache with them.
        /// </summary>
        public InvitationDTO[] invites { get; set; }
    }

    [RhRoute("/invitation/send", "POST")]
    [RhAuthenticated]
    public class InvitationSendRequest
    {
        public long dest_user_id { get; set; }
        public long invitationType_id { get; set; }
    }

    public class InvitationSendResponse
    {
        public InvitationResponseStatus status { get; set; }
        /// <summary>
        /// When null, the invitation client skips it and its cache stays as it was.
        /// </summary>
        public InvitationDTO invitation { get; set; }
    }

    [RhRoute("/invitation/cancel", "POST")]
    [RhAuthenticated]
    public class InvitationCancelRequest
    {
        public long id { get; set; }
    }

    public class InvitationCancelResponse
    {
        public InvitationResponseStatus status { get; set; }
        public InvitationDTO invitation { get; set; }
    }

    [RhRoute("/invitation/setstatus", "POST")]
    [RhAuthenticated]
    public class InvitationSetStatusRequest
    {
        public long id { get; set; }
        public InvitationStatus status { get; set; }
    }

    public class InvitationSetStatusResponse
    {
        public InvitationResponseStatus status { get; set; }
        public InvitationDTO invitation { get; set; }
    }
}
