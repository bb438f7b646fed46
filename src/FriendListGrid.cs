/*
 * Sets up the generic single-selection container for UserInfo rows in a UIGrid, reporting 5 as its
 * scrolling threshold. Users are matched by id through UserInfoComparer.
 */
using System.Collections.Generic;
using online.common.services;

public class FriendListGrid : SingleSelectionContainer<UserInfo, FriendEntryState, UIGrid, UserInfoComparer>
{
    public override int MinNumberOfItemsForScrolling
    {
        get
        {
            return 5;
        }
    }
}

public class UserInfoComparer : IEqualityComparer<UserInfo>
{
    public bool Equals(UserInfo first, UserInfo second)
    {
        // A null on either side is never equal, not even when both are null.
        return first != null && second != null && first.id == second.id;
    }

    public int GetHashCode(UserInfo userInfo)
    {
        // Hashes the id alone, matching Equals. A null user or null id throws.
        return userInfo.id.GetHashCode();
    }
}
