/*
 * Event payload with no data, raised when the invite-friends button is clicked.
 */
using System;

namespace Common.Util
{
    public class OnInviteFriendsClick : EventArgs
    {
    }
}
