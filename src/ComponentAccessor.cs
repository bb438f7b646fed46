/// <summary>
/// Gives each GameObject one shared ComponentAccessor, looked up by instance ID in a static
/// dictionary, so other code can read that object's combatData, characterManager,
/// movementController and wargearManager from one place. OnAwake and GetAccessor share the same
/// lookup: on a miss they take an instance from the pool, bind it to the object and register it, so
/// every caller for one object gets the same instance. OnDestroy removes the entry only once
/// combatData, characterManager and movementController are all null, while OnGameObjectDestroy
/// clears and removes it without checking. OnUnload copies the keys first so it can remove entries
/// while looping, and sends each entry not flagged DontDestroyOnLoad to the pool's Destroy.
/// </summary>
public class ComponentAccessor
{
	private static TalviNia.IPool<ComponentAccessor> pool = TalviNia.PoolHelper.Create<ComponentAccessor>(Create, Clear, 64);

	private static System.Collections.Generic.Dictionary<int, ComponentAccessor> accessors = new System.Collections.Generic.Dictionary<int, ComponentAccessor>(20);

	public UnityEngine.GameObject go;

	public bool DontDestroyOnLoad;

	public CombatData combatData;

	public CharacterManager characterManager;

	public MovementController movementController;

	public WargearManager wargearManager;

	public static ComponentAccessor Create()
	{
		return new ComponentAccessor();
	}

	public static void Clear(ComponentAccessor ca)
	{
		ca.go = null;
		ca.DontDestroyOnLoad = false;
		ca.combatData = null;
		ca.characterManager = null;
		ca.movementController = null;
		ca.wargearManager = null;
	}

	public static ComponentAccessor OnAwake(UnityEngine.MonoBehaviour component)
	{
		int instanceID = component.gameObject.GetInstanceID();

		if (!accessors.TryGetValue(instanceID, out var value))
		{
			value = pool.Create();
			value.go = component.gameObject;
			accessors.Add(instanceID, value);
		}

		return value;
	}

	public static void OnDestroy(UnityEngine.MonoBehaviour component)
	{
		int instanceID = component.gameObject.GetInstanceID();

		if (accessors.TryGetValue(instanceID, out var value) && value.combatData == null && value.characterManager == null && value.movementController == null)
		{
			OnGameObjectDestroy(value.go);
		}
	}

	public static void OnGameObjectDestroy(UnityEngine.GameObject go)
	{
		if (accessors.Count == 0)
		{
			return;
		}

		int instanceID = go.gameObject.GetInstanceID();

		if (accessors.TryGetValue(instanceID, out var value))
		{
			Clear(value);
			accessors.Remove(instanceID);
		}
	}

	public static ComponentAccessor GetAccessor(UnityEngine.GameObject go)
	{
		int instanceID = go.gameObject.GetInstanceID();

		if (!accessors.TryGetValue(instanceID, out var value))
		{
			value = pool.Create();
			value.go = go;
			accessors.Add(instanceID, value);
		}

		return value;
	}

	public static void OnUnload()
	{
		System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>(accessors.Keys);

		for (int i = 0; i < list.Count; i++)
		{
			if (!accessors[list[i]].DontDestroyOnLoad)
			{
				pool.Destroy(accessors[list[i]]);
				accessors.Remove(list[i]);
			}
		}
	}
}
