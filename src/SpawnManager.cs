/*
 * Shared base for spawners triggered by the main player. Entering its trigger calls
 * StartGenerating once. That applies an optional camera policy and player statuses, can reparent
 * an object to the trigger, runs the onStart actions and sets active. SpawnGenerator then spawns
 * and calls CompleteGenerating, which restores the camera, runs onComplete and removes the player
 * statuses. currentActiveValue is the shared count, at ten per unit of object value, of spawned
 * characters still alive. SpawnCharacters should run before StartGenerating so activeStatus and
 * the onStart manager link are set.
 */
using System.Collections.Generic;
using UnityEngine;
using Rules;
using TalviNia;

public class SpawnManager : LevelObject
{
	protected float currentWaveSpawnValue = 0;
	protected float nextSpawnTime = 0;
	protected int waveNumber = 0;
	protected int totalSpawnerWeight = 0;
	protected int randomSpawnerWeight = 0;

	protected bool waveNeedsSpawning = true;
	protected bool firstSpawn = true;

    [HideInInspector]
	public float currentSpawnValue = 0.0f;

	[HideInInspector]
	public int currentActiveValue = 0;
    [HideInInspector]
    public Rules.Status activeStatus = null;

	[HideInInspector]
    public float characterLevelValue = 0;

    protected float waveValueInstance = 0;

	protected bool active = false;

	protected bool beenActivated = false;

    public string cameraPolicyName;
    public string[] playerStatuses;

    public float waveStartDelay = 0;

    public bool attachSpawnerWhenTriggered = false;
	public GameObject objectToAttach = null;

	public SpawnManager() : base()
    {
    }

    /// <summary>
    /// Subtracts exactly what was added at spawn, value times ten truncated, so the count returns
    /// to 0 once every tracked character has died.
    /// </summary>
    public void SpawnedObjectKilled(Rules.Object objectDef)
    {
        currentActiveValue -= (int)(objectDef.value * 10.0f);
    }

	public override void SpawnCharacters()
    {
        onComplete.SetSpawnManager(this);
        onStart.SetSpawnManager(this);


        // This status is given to each tracked spawned character.
        activeStatus = RulesManager.Instance().GetByName<Rules.Status>("active");
        Utilities.LoadHelper.Preload(activeStatus);

        // Starting character level, which SpawnGenerator adjusts per wave.
        characterLevelValue = LevelManager.Instance.CurrentLevel;
    }

    public virtual void Update()
	{
		if (!active)
			return;

		// test to see if the player is off camera and needs to be teleported back in
		var viewPos = Camera.main.WorldToViewportPoint(LevelManager.Instance.MainPlayer.go.transform.position);

		// Viewport coordinates run from 0 to 1. An x below 0 or above 1, or a y below 0, moves the
		// main player to this manager's position and plays the teleport effect.
		if (viewPos.x < 0.0f || viewPos.y < 0.0f || viewPos.x > 1.0f)
		{
			LevelManager.Instance.MainPlayer.go.transform.position = transform.position;
			var vfxRule = RulesManager.Instance().GetByName<Rules.VFXTrigger>("spaceMarinesTeleport");
			RulesSystemCallbacks.PlayVFX(vfxRule, LevelManager.Instance.MainPlayer.go, LevelManager.Instance.MainPlayer.go, new Vector3());
		}
	}

    public void OnTriggerEnter(UnityEngine.Collider other)
	{
		// beenActivated limits starting to the first main-player entry. Other colliders and
		// objects without combat data are ignored.
		if (beenActivated == false)
		{
			var combatData = ComponentAccessor.GetAccessor(other.gameObject).combatData;

			if (combatData != null)
            {
                if (other.gameObject == LevelManager.Instance.MainPlayer.go && beenActivated==false)
                {
                    StartGenerating(other.gameObject);
                }
			}
		}
	}

    public void StartGenerating(GameObject trigger)
    {
        if(string.IsNullOrEmpty(cameraPolicyName) == false)
        {
            var camPolicy = RulesManager.Instance().GetByName<CameraPolicy>(cameraPolicyName);
            if (camPolicy != null)
            {
                var gameplayCamera = LevelManager.Instance.GameplayCamera;

                gameplayCamera.SwitchToCameraPolicy(camPolicy, LevelManager.Instance.MainPlayer.go, true);
                gameplayCamera.GetCurrentCameraPolicy().m_cameraRegion = gameObject;
            }
        }

        for(int i = 0, n = playerStatuses.Length; i < n; ++i)
        {
            var status = RulesManager.Instance().GetByName<Rules.Status>(playerStatuses[i]);

            var rulesMixin = RulesManager.Instance().callbacks.GetRulesMixin(LevelManager.Instance.MainPlayer.go);

            // Instances are kept so CompleteGenerating can remove them from the player.
            playerStatusInstances.Add(rulesMixin.AddStatus(status, LevelManager.Instance.MainPlayer.go, LevelManager.Instance.MainPlayer.go));
        }

		if (this.attachSpawnerWhenTriggered)
		{
			if (this.objectToAttach == null)
			{
				this.objectToAttach = gameObject;
			}
			// Parents the object, this spawner by default, to the triggering object so it follows
			// it.
			this.objectToAttach.transform.parent = trigger.transform;
		}

        onStart.Run();

        active = true;
        beenActivated = true;
    }

    protected List<StatusInstance> playerStatusInstances = new List<StatusInstance>();
    public SpawnGenerator.SpawnGeneratorOnComplete onComplete = new SpawnGenerator.SpawnGeneratorOnComplete();
    public SpawnGenerator.SpawnGeneratorOnComplete onStart = new SpawnGenerator.SpawnGeneratorOnComplete();

    public void CompleteGenerating()
    {
        // The camera is switched back only when this manager named a policy and the current one is
        // FIXED.
        if (LevelManager.Instance.GameplayCamera.GetCurrentCameraPolicy().CameraPolicy.policyType == CameraPolicyType.FIXED && string.IsNullOrEmpty(cameraPolicyName) == false)
        {
            LevelManager.Instance.GameplayCamera.SwitchToPreviousCameraPolicy(LevelManager.Instance.GameplayCamera.GetCurrentCameraPolicy().Target);
        }

        active = false;

        var rulesMixin = LevelManager.Instance.MainPlayer.combatData.rulesMixin;

        // onComplete runs before the player statuses are removed.
        this.onComplete.Run();

        for(int i = 0, n = playerStatusInstances.Count; i < n; ++i)
        {
            rulesMixin.RemoveStatus(playerStatusInstances[i]);
        }

        active = false;
    }

    // For debug purposes
    public void OnDrawGizmo()
	{
        var collider = GetComponent<UnityEngine.BoxCollider>();
        if (collider != null)
        {
            Gizmos.color = Color.green;
        }
    }
}
