/*
 * Keeps at most one avatar per user, each spawned from m_avatarPrefab as a child of this object
 * and looked up by its user. Removing a user destroys that avatar's game object and drops its
 * entry. Contract then lays out the remaining avatars in a stack from a base offset.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarClusterModule : ModuleContext
{
	public GameObject m_avatarPrefab;

	public Vector3 m_clusterOffset = Vector3.zero;
	public Vector3 m_stackedAvatarOffset = Vector3.one;

    /// <summary>
    /// Maps each added user to its spawned avatar. Contract takes stack slots from the order of
    /// Values, so the layout follows this table's enumeration order.
    /// </summary>
    Dictionary<online.common.services.UserInfo, AvatarModule> m_usersTable = new Dictionary<online.common.services.UserInfo, AvatarModule>();
	
	public void AddUser(online.common.services.UserInfo user)
	{
		// Null users and users already in the table are ignored, so a repeated AddUser never
		// spawns a second avatar.
		if(user != null && !m_usersTable.ContainsKey(user))
		{
			GameObject instance = GameObject.Instantiate(m_avatarPrefab) as GameObject;
			instance.transform.parent = transform;
			// Each new avatar starts at the cluster's own origin; only Contract moves it to its
			// stack slot.
			instance.transform.position = transform.position;
			instance.transform.localScale = Vector3.one;
			
			AvatarModule avatar = instance.GetComponent<AvatarModule>();
			avatar.SetUser(user);
			
			m_usersTable.Add(user, avatar);
		}
	}
	
	public void AddUsers(List<online.common.services.UserInfo> users)
	{
		foreach(online.common.services.UserInfo user in users)
		{
			AddUser(user);
		}
	}
	
	public void RemoveUser(online.common.services.UserInfo user)
	{
		if(m_usersTable.ContainsKey(user))
		{
			AvatarModule avatar = m_usersTable[user];
			// The entry is removed even when its avatar is already gone, so the table cannot hold
			// stale keys.
			if(avatar != null)
				GameObject.Destroy(avatar.gameObject);
			
			m_usersTable.Remove(user);
		}
	}
	
	public void RemoveUsers(List<online.common.services.UserInfo> users)
	{
		foreach(online.common.services.UserInfo user in users)
		{
			RemoveUser(user);
		}		
	}
	
	public void RemoveAllUsers()
	{
		if(m_usersTable.Count > 0)
		{
			// The avatars are copied into an array first, and the table is cleared once after
			// every avatar has been destroyed.
			AvatarModule[] modules = new List<AvatarModule>(m_usersTable.Values).ToArray();
			foreach(AvatarModule avatar in modules)
			{
				if(avatar != null)
					GameObject.Destroy(avatar.gameObject);
			}
			m_usersTable.Clear();
		}
	}
	
	public void Expand()
	{
		
	}
	
	public void Contract()
	{
		int index = 0;
		foreach(AvatarModule avatar in m_usersTable.Values)
		{
			// Slot i is placed at m_clusterOffset + m_stackedAvatarOffset * i. With a zero base
			// and the default (1,1,1) step, the third avatar (index 2) lands at local (2,2,2).
			avatar.gameObject.transform.localPosition = m_clusterOffset + m_stackedAvatarOffset * index;
            index++;	
		}
	}
}
