/// <summary>
/// Invite row states: incoming or outgoing, the accepting, declining and cancelling steps, and
/// None.
/// </summary>
public enum InviteEntryState
{
	IncomingInviteEntry,
	OutgoingInviteEntry,
	
	IncomingInviteAccepting,
	IncomingInviteDeclining,
	OutgoingInviteCancelling,

	None,
};
