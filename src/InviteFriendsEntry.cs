/*
 * Sends an OnInviteFriendsClick event on the event bus when the invite button is clicked.
 */
using UnityEngine;
using Common.Util;

public class InviteFriendsEntry : MonoBehaviour
{

    public void OnInviteButtonClicked()
    {
        Singleton<EventBus>.Instance.Send(new OnInviteFriendsClick());
    }

}
