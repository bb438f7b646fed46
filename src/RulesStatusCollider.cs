/// <summary>
/// Puts a trigger capsule on a target, or on a named bone of it, and passes enter and exit contacts
/// to the target's rules mixin as the event names in the collider data, with the target as source.
/// Attach needs cachedTransform, which PoolManager sets, and needs combatData on the target's
/// accessor. PoolManager creates its full count from a template asset at the start, each inactive
/// under a free container. Get hands out the first free entry and records its index under the
/// status instance id, returning null if none are free; Release clears, reparents and deactivates
/// it. One status id can hold only one entry at a time.
/// </summary>
public class RulesStatusCollider : UnityEngine.MonoBehaviour
{
	private const string templateAsset = "StatusCollider";

	private const string templatePath = "Misc";
	public UnityEngine.GameObject source;

	public Rules.RulesMixin rulesMixin;

	public Rules.CapsuleCollider colliderData;

	public UnityEngine.CapsuleCollider collider;

	private UnityEngine.Transform cachedTransform;

	private void OnTriggerEnter(UnityEngine.Collider other)
	{
		if (!string.IsNullOrEmpty(colliderData.onEnterEvent))
		{
			rulesMixin.OnEvent(colliderData.onEnterEvent, source, other.gameObject);
		}
	}

	private void OnTriggerExit(UnityEngine.Collider other)
	{
		if (!string.IsNullOrEmpty(colliderData.onExitEvent))
		{
			rulesMixin.OnEvent(colliderData.onExitEvent, source, other.gameObject);
		}
	}

	public void Attach(UnityEngine.GameObject target, Rules.CapsuleCollider rulesCollider)
	{
		ComponentAccessor accessor = ComponentAccessor.GetAccessor(target);

		if (accessor == null)
		{
			Rules.RulesManager.Instance().callbacks.Error("Attempted to attach a Status Collider to a thing without a Component Accessor - please investigate");
			return;
		}

		colliderData = rulesCollider;
		rulesMixin = accessor.combatData.rulesMixin;
		UnityEngine.GameObject bonedGameObject = target;
		if (!string.IsNullOrEmpty(colliderData.bone))
		{
			UnityEngine.GameObject boneGameObject = ComponentAccessor.GetAccessor(bonedGameObject).characterManager.FindBoneGameObject(colliderData.bone);

			if (boneGameObject != null)
			{
				bonedGameObject = boneGameObject;
			}
		}
		cachedTransform.SetParent(bonedGameObject.transform, false);
		this.collider.radius = colliderData.radius;
		this.collider.height = colliderData.height;
		if (!string.IsNullOrEmpty(colliderData.center))
		{
			this.collider.center = Utilities.StringParseHelper.ParseVector3(colliderData.center);
		}
		source = target;
		base.gameObject.SetActive(true);
	}

	public void Clear()
	{
		source = null;
		rulesMixin = null;
		colliderData = null;
	}

	public void Dispose()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public class Pooled
	{
		public RulesStatusCollider script;

		public bool free = true;

		public Pooled(RulesStatusCollider rulesStatusCollider)
		{
			script = rulesStatusCollider;
		}
	}

	public class PoolManager
	{
		private System.Collections.Generic.Dictionary<int, int> poolLookup;

		private UnityEngine.Transform freeContainer;

		private RulesStatusCollider.Pooled[] pool = new RulesStatusCollider.Pooled[0];

		public PoolManager(int numToPool, UnityEngine.Transform transform)
		{
			pool = new RulesStatusCollider.Pooled[numToPool];
			poolLookup = new System.Collections.Generic.Dictionary<int, int>(numToPool);
			freeContainer = transform;
			UnityEngine.GameObject template = Singleton<AssetManager>.Instance.GetAsset(templateAsset, templatePath) as UnityEngine.GameObject;
			for (int i = 0; i < numToPool; i++)
			{
				UnityEngine.GameObject instance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(template);
				RulesStatusCollider statusCollider = instance.GetComponent<RulesStatusCollider>();
				statusCollider.Clear();
				pool[i] = new RulesStatusCollider.Pooled(statusCollider);
				statusCollider.cachedTransform = instance.transform;
				statusCollider.cachedTransform.SetParent(freeContainer, false);
				instance.SetActive(false);
			}
		}

		public RulesStatusCollider Get(Rules.StatusInstance si)
		{
			for (int i = 0; i < pool.Length; i++)
			{
				RulesStatusCollider.Pooled pooled = pool[i];

				if (pooled.free)
				{
					pooled.free = false;
					poolLookup.Add(si.id, i);
					pooled.script.gameObject.SetActive(true);
					return pooled.script;
				}
			}
			GARLETORDebug.LogError("RulesStatusCollider Pool ran out of pooled objects! Too many in use! Investigate why so many are in use and/or raise pool size");
			return null;
		}

		public void Release(Rules.StatusInstance si)
		{
			RulesStatusCollider.Pooled pooled = pool[poolLookup[si.id]];
			pooled.script.Clear();
			pooled.free = true;
			pooled.script.cachedTransform.SetParent(freeContainer, false);
			pooled.script.gameObject.SetActive(false);
			poolLookup.Remove(si.id);
		}
	}
}
