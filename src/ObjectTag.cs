/*
 * Keeps a static registry from tag name to the live GameObjects that carry it. It counts both the
 * Unity tag and each entry of tags under its enum name. Objects add themselves in Awake and remove
 * themselves in OnDestroy. The static lookups read the registry, while HasTag and
 * DoesObjectHaveTag check one object's component directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectTag : MonoBehaviour 
{	
	/// <summary>
	/// Null until the first AddObject, and reset to null once its last key is removed.
	/// </summary>
	static Dictionary<string, List<GameObject>> objectTagDictionary;
	public GameConst.ObjectTag[] tags;

	#region // Unity
	void Awake()
	{
		AddObject(gameObject.tag, gameObject);

		for (int i = 0; i < tags.Length; i++)
		{
			// An enum tag whose name equals the Unity tag adds the object twice under that key.
			// OnDestroy removes one copy per call, so the counts stay matched.
			AddObject(tags[i], gameObject);
		}
	}

	void OnDestroy()
	{
		RemoveObject(gameObject.tag, gameObject);
		
		for (int i = 0; i < tags.Length; i++)
		{
			RemoveObject(tags[i], gameObject);
		}
	}
	#endregion

	public bool HasTag(string key)
	{
		bool status = false;

		if (gameObject.tag.Equals(key))
		{
			status = true;
		}
		else
		{
			for (int i = 0; i < tags.Length; i++)
			{
				// Compares enum names as text, so the match is exact and case-sensitive.
				if (tags[i].ToString().Equals(key))
				{
					status = true;
					break;
				}
			}
		}

		return status;
	}

	public bool HasTag(GameConst.ObjectTag key)
	{
		bool status = false;

		if (gameObject.tag.Equals(key.ToString()))
		{
			status = true;
		}
		else
		{
			for (int i = 0; i < tags.Length; i++)
			{
				if (tags[i] == key)
				{
					status = true;
					break;
				}
			}
		}

		return status;
	}


	public static void AddObject(string key, GameObject value)
	{
		if (objectTagDictionary == null)
		{
			objectTagDictionary = new Dictionary<string, List<GameObject>>();
		}
		
		if (!objectTagDictionary.ContainsKey(key))
		{
			objectTagDictionary.Add(key, new List<GameObject>());
		}

		objectTagDictionary[key].Add(value);
	}

	public static void AddObject(GameConst.ObjectTag key, GameObject value)
	{
		AddObject(key.ToString(), value);
	}


	public static void RemoveObject(string key, GameObject value)
	{
		if (objectTagDictionary != null)
		{
			if (objectTagDictionary.ContainsKey(key))
			{
				if (objectTagDictionary[key].Contains(value))
				{
					objectTagDictionary[key].Remove(value);
				}

				// Empty lists are dropped, so a key with no objects is absent rather than mapped
				// to an empty list.
				if (objectTagDictionary[key].Count == 0)
				{
					objectTagDictionary.Remove(key);
				}
			}
			
			if (objectTagDictionary.Count == 0)
			{
				objectTagDictionary = null;
			}
		}
	}

	public static void RemoveObject(GameConst.ObjectTag key, GameObject value)
	{
		RemoveObject(key.ToString(), value);
	}


	public static void ResetObjectTagDictionary()
	{
		if (objectTagDictionary != null)
		{
			objectTagDictionary.Clear();
			objectTagDictionary = null;
		}
	}

	public static List<GameObject> GetObjectsForTag(string key)
	{
		if (objectTagDictionary != null && objectTagDictionary.ContainsKey(key))
		{
			// Returns the registry's own list, not a copy, so changing it changes the registry.
			return objectTagDictionary[key];
		}

		// Unknown tags get a fresh empty list, never null.
		return new List<GameObject>();
	}

	public static List<GameObject> GetObjectsForTag(GameConst.ObjectTag key)
	{
		return GetObjectsForTag(key.ToString());
	}

	public static GameObject GetFirstObjectForTag(string key)
	{
		if (objectTagDictionary != null && objectTagDictionary.ContainsKey(key) && objectTagDictionary[key].Count > 0)
		{
			// The first object in registration order, which follows Awake order.
			return objectTagDictionary[key][0];
		}

		return null;
	}

	public static GameObject GetFirstObjectForTag(GameConst.ObjectTag key)
	{
		return GetFirstObjectForTag(key.ToString());
	}

	public static bool DoesObjectHaveTag(GameObject target, string tag)
	{
		bool doesContain = false;
		
		if (target != null)
		{
			ObjectTag otag = target.GetComponent<ObjectTag>();
			if (otag != null)
			{
				doesContain = otag.HasTag(tag);
			}
		}
		return doesContain;
	}

	public static bool DoesObjectHaveTag(GameObject target, GameConst.ObjectTag tag)
	{
		bool doesContain = false;
		
		if (target != null)
		{
			ObjectTag otag = target.GetComponent<ObjectTag>();
			if (otag != null)
			{
				doesContain = otag.HasTag(tag);
			}
		}
		return doesContain;
	}
}
