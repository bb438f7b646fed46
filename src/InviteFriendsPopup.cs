/*
 * Declares a Popup type with no members beyond the base class.
 */
using TalviNia;

public class InviteFriendsPopup : Popup
{
}
