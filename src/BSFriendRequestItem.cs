using UnityEngine;

/// <summary>
/// A friend request row of the friends list, with its "Accept Friend Request" and "Reject Friend
/// Request" buttons.
/// </summary>
public class BSFriendRequestItem : MonoBehaviour
{
}
