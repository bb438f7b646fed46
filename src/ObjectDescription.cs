/*
 * Turns a Rules.Object definition into live setup on its GameObject. Setup adds each listed
 * component that is missing and, for RIGIDBODY movement, configures a Rigidbody and collider. It
 * also copies the combine-mesh flag and layer, fires the EntityController's initialize and reuse
 * callbacks, and adds every status in the definition through the object's RulesMixin, keeping the
 * returned instances. The m_setupComplete flag makes this work happen once, so later Setup calls
 * only re-raise OnSetupComplete. ReApplyStatuses relies on those stored instances and the cached
 * rulesMixin, so it does nothing until Setup has finished.
 */
using System.Collections.Generic;
using UnityEngine;

using Rules;
using Utilities;
using TalviNia;

public class ObjectDescription : MonoBehaviour
{
	public delegate void ObjectDescriptionEventHandler(GameObject obj);
	/// <summary>
	/// Starts as an empty lambda so Invoke needs no null check. It is raised with this GameObject
	/// at the end of every Setup call that gets past the definition check, repeats included.
	/// </summary>
	public ObjectDescriptionEventHandler OnSetupComplete = (obj) => { };

	public GameObject Creator;
	public string objectType = string.Empty;
	public Rules.Object ObjectDefinitionReference;
    public RulesMixin rulesMixin;
	[HideInInspector]
	private bool m_setupComplete = false;

    public List<StatusInstance> objectDescStatuses = new List<StatusInstance>();

	/// <summary>
	/// level is passed to each AddStatus call. A missing definition logs an error and returns
	/// before OnSetupComplete fires.
	/// </summary>
	public void Setup(int level = -1)
	{
		if (ObjectDefinitionReference == null)
		{
			GARLETORDebug.LogError("<!> Object definition could not be created for ... " + UnityObjectNameCache.GetName(gameObject));
			return;
		}

		using (TalviNia.Benchmark.Start("ObjectDescription:Setup"))
		{
			if (!m_setupComplete)
			{
				using (TalviNia.Benchmark.Start("ObjectDescription:Adding Components"))
				{
					using (var it = ObjectDefinitionReference.componentList.GetEnumerator())
					{
						while (it.MoveNext())
						{
							var c = it.Current;
							// The check looks the component up by its type name string, and the
							// add resolves the same name through System.Type.GetType, so a
							// component already present is not added a second time.
							if (gameObject.GetComponent(c) == null)
							{
								gameObject.AddComponent(System.Type.GetType(c));
							}
						}
					}
				}

				using (TalviNia.Benchmark.Start("ObjectDescription:Setting up Rigid Body"))
				{
					SetupRigidbodyComponent();
				}

				using (TalviNia.Benchmark.Start("ObjectDescription:Setting up Combined Mesh"))
				{
					var characterManager = ComponentAccessor.GetAccessor(gameObject).characterManager;
					if (characterManager != null)
					{
						characterManager.CombineMesh = ObjectDefinitionReference.combineMesh;
					}
				}

				using (TalviNia.Benchmark.Start("ObjectDescription:Setting up Layer"))
				{
					var layerName = ObjectDefinitionReference.layer;

					if (!string.IsNullOrEmpty(layerName))
					{
						LayerHelpers.SetLayersRecursively(gameObject, layerName);
					}
				}

				using (TalviNia.Benchmark.Start("ObjectDescription:Setting up Entity Controller"))
				{
					var entityController = GetComponent<EntityController>();

					if (entityController != null)
					{
						// Initialize runs before Reuse, and both get a null argument.
						entityController.OnInitialize.Invoke(null);
						entityController.OnReuse.Invoke(null);
					}
				}

				objectType = ObjectDefinitionReference.name;

				using (TalviNia.Benchmark.Start("ObjectDescription:Adding all Object Description Statuses"))
				{
					// Cached because ReApplyStatuses removes and re-adds statuses through this
					// same mixin.
					rulesMixin = RulesManager.Instance().callbacks.GetRulesMixin(gameObject);
                    for(int i = 0, n = ObjectDefinitionReference.statusList.Count; i < n; i++)
					{
						var status = ObjectDefinitionReference.statusList[i];

                        objectDescStatuses.Add(rulesMixin.AddStatus(status, gameObject, gameObject, level));
					}
				}

				m_setupComplete = true;
			}

			OnSetupComplete.Invoke(gameObject);
		}
	}

	private void SetupRigidbodyComponent()
	{
		if (ObjectDefinitionReference.movementType == MovementType.RIGIDBODY)
		{
			var rigidbody = gameObject.GetComponent<Rigidbody>();

			if (rigidbody == null)
			{
				rigidbody = gameObject.AddComponent<Rigidbody>();
			}

			if (rigidbody != null)
			{
				// The assignment replaces any constraints the body already had, so rotation and Z
				// position are always frozen. lockPosition then also freezes X and Y, because
				// FreezePosition covers all three axes.
				rigidbody.constraints =
					RigidbodyConstraints.FreezeRotation
					| RigidbodyConstraints.FreezePositionZ;

				if (ObjectDefinitionReference.lockPosition)
				{
					rigidbody.constraints |= RigidbodyConstraints.FreezePosition;
				}

				rigidbody.useGravity = false;
				rigidbody.interpolation = RigidbodyInterpolation.Interpolate;

				SetupRigidbodyCollider();
			}
		}
	}

	private void SetupRigidbodyCollider()
	{
		// The definition's collider subtype selects which Unity collider is added, and center and
		// size strings go through StringParseHelper.ParseVector3. A CharacterControllerCollider
		// adds no collider, but CollisionMessenger is added whichever subtype is present.
		var collider = ObjectDefinitionReference.collider;

		if (collider is Rules.CharacterControllerCollider)
		{
		}
		else if (collider is Rules.CapsuleCollider)
		{
			var capsuleColliderDef = collider as Rules.CapsuleCollider;
			var capsuleCollider = gameObject.AddComponent<UnityEngine.CapsuleCollider>();
			capsuleCollider.isTrigger = capsuleColliderDef.isTrigger;
			capsuleCollider.center = StringParseHelper.ParseVector3(capsuleColliderDef.center);
			capsuleCollider.radius = capsuleColliderDef.radius;
			capsuleCollider.height = capsuleColliderDef.height;
		}
		else if (collider is Rules.SphereCollider)
		{
			var sphereColliderDef = collider as Rules.SphereCollider;
			var sphereCollider = gameObject.AddComponent<UnityEngine.SphereCollider>();
			sphereCollider.isTrigger = sphereColliderDef.isTrigger;
			sphereCollider.center = StringParseHelper.ParseVector3(sphereColliderDef.center);
			sphereCollider.radius = sphereColliderDef.radius;
		}
		else if (collider is Rules.BoxCollider)
		{
			var boxColliderDef = collider as Rules.BoxCollider;
			var boxCollider = gameObject.AddComponent<UnityEngine.BoxCollider>();
			boxCollider.isTrigger = boxColliderDef.isTrigger;
			boxCollider.center = StringParseHelper.ParseVector3(boxColliderDef.center);
			boxCollider.size = StringParseHelper.ParseVector3(boxColliderDef.size);
		}

		// Required for the collision check when using RIGIDBODY
		gameObject.AddComponent<CollisionMessenger>();
	}

	public string GetObjectName()
	{
		return ObjectDefinitionReference.name;
	}

    public void ReApplyStatuses()
    {
        // Every stored instance is removed, with true passed, before the definition's list is
        // re-added. This keeps repeated calls from stacking duplicates, and the list is rebuilt
        // from the new instances.
        if (m_setupComplete == true)
        {
            // remove existing statuses
            for(int i = 0, n = objectDescStatuses.Count; i < n; i++)
            {
                rulesMixin.RemoveStatus(objectDescStatuses[i], true);
            }
            objectDescStatuses.Clear();

            // re-add statuses
            for(int i = 0, n = ObjectDefinitionReference.statusList.Count; i < n; i++)
            {
                var status = ObjectDefinitionReference.statusList[i];
                objectDescStatuses.Add(rulesMixin.AddStatus(status, gameObject, gameObject));
            }

            // trigger disable_ai if we're player controlled
            if (RulesSystemCallbacks.IsObjectPlayerControlled(gameObject))
            {
                rulesMixin.OnEvent("disable_ai", gameObject, gameObject);
            }
        }
    }
}
