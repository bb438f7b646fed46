/*
 * Launches a projectile along its forward axis using its rules description. When it has no
 * MovementController, it kills the projectile once it is farther than the description's distance
 * from where Initialize ran.
 */
using UnityEngine;

public class ProjectileMovement : MonoBehaviour{
	public Vector3 boundingRect = new Vector3(1f, 1f, 1f);

	Rigidbody m_rb;
	MovementController m_mc;
	Plane[] planes;
	Bounds bounds;
	Vector3 spawnPosition;
	float sqrDistance;
	Transform cachedTransform;

	public void Initialize(Rules.Object objectDesc){
		m_mc = gameObject.GetComponent<MovementController>();
		m_rb = gameObject.GetComponent<Rigidbody>();
		spawnPosition = transform.position;
		// Squared so LateUpdate can compare sqrMagnitude without a square root; a distance of 20
		// gives 400.
		sqrDistance = Mathf.Pow(objectDesc.distance, 2f);
		cachedTransform = transform;

		if(m_rb != null){
			m_rb.drag = 0f;
			m_rb.useGravity = false;
			float speed = gameObject.GetComponent<ObjectDescription>().ObjectDefinitionReference.speed;

			Rules.RulesMixin rulesMixin = RulesSystemCallbacks.Instance.GetRulesMixin(gameObject);
			float speedModifier = rulesMixin.GetModifier(Rules.ModifierType.Speed);
			float speedPercentModifier = rulesMixin.GetModifier(Rules.ModifierType.SpeedPercent);

			speed += speedModifier;
			// The flat bonus applies first, then the percent: speed 10, modifier 2 and percent 150
			// give (10 + 2) × 1.5 = 18.
			speed *= speedPercentModifier * 0.01f;
			
			if(speed < 0f){
				speed = 0f;
			}
			
			Vector3 forceVec = transform.forward * speed;
			// VelocityChange applies the speed at once, ignoring mass.
			m_rb.AddForce(forceVec, ForceMode.VelocityChange);
		}

		Collider col = GetComponent<Collider>();
		if(col != null){
			bounds = col.bounds;
		}
		else{
			SkinnedMeshRenderer skinnedMesh = GetComponentInChildren<SkinnedMeshRenderer>();
			if(skinnedMesh != null){
				bounds = skinnedMesh.bounds;
			}
			else{
				Vector3 pos = transform.position;
				bounds.center = pos;
				// Extents are half sizes, so the default (1,1,1) makes a 2×2×2 box.
				bounds.extents = boundingRect;
			}
		}
	}

	private void OnDisable(){
		if(m_rb != null){
			m_rb.velocity = Vector3.zero;
		}
	}

	void LateUpdate(){
		// Initialize must have run first, since it sets cachedTransform and sqrDistance.
		if(m_mc == null){
			if ((spawnPosition - cachedTransform.position).sqrMagnitude >= sqrDistance){
				ComponentAccessor comp = ComponentAccessor.GetAccessor(gameObject);
				comp.combatData.Die(comp, new common.x.XHashSet<string>());
			}
		}
	}
}
