/*
 * Builds a level from a scene definition and streams it as chains of pooled segment prefabs, one
 * chain per layer. Initialize stores the callbacks and collision masks. LoadLevelAssets creates
 * every listed prefab once into a per-name pool, then activates preloadCount nodes on each layer.
 * ActivateNextNode takes a free pooled node, or creates one, and joins its first control point to
 * the previous node's last one. DeactivateNode returns the oldest node of a layer to the pool.
 * GAMEPLAY nodes add their event nodes to a list sorted by distance along the path, which the
 * distance queries scan in order; the class also spawns players, hands out elite ranks and culls
 * enemies left behind off screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using online.common;
using Random = UnityEngine.Random;
using GARLETOR;
using UnityEngine;
using Rules;
using Utilities;

/// <summary>
/// Scene-wide singleton; callers are expected to run Initialize, then LoadLevelAssets, then
/// PostEnvironmentLoad and FinalizeLoad, because later steps read state that earlier steps fill.
/// </summary>
public class LevelManager : Singleton<LevelManager>
{
	#region Static Methods and Members

	/// <summary>
	/// Orders event nodes by ascending dist. Equal distances compare as 0, so List.Sort may leave
	/// nodes at the same distance in any relative order.
	/// </summary>
	private class EventNodeComparer : IComparer<EventNode>
	{
		public EventNodeComparer() { }
		public int Compare(EventNode x, EventNode y)
		{
			if(x.dist > y.dist) { return 1; }
			if(x.dist < y.dist) { return -1; }
			return 0;
		}
	}
	/// <summary>
	/// One shared instance, used both by the full sort in LoadLevelAssets and by the partial sorts
	/// in RegisterEventNodes.
	/// </summary>
	private static EventNodeComparer eventNodeComparer = new EventNodeComparer();

	#endregion

	#region Member Fields

	/// <summary>
	/// Set in Initialize. GetCallbacks casts it and RegisterEventNodes calls it directly, so
	/// Initialize must run before loading or activating nodes.
	/// </summary>
	private CommonLevelManagerCallbacks m_callbacks = null;

	private ComponentAccessor m_mainPlayer = null;
	/// <summary>
	/// SpawnPlayers inserts the main player at index 0 and appends all others after it.
	/// </summary>
	private List<ComponentAccessor> m_players = new List<ComponentAccessor>();

    [HideInInspector]
    public Rules.Scene m_sceneDef = null;
	/// <summary>
	/// Per-layer queue of node descriptions produced by ExecuteLayer. The non-repeating branch of
	/// ActivateNextNode consumes it from the front and never refills it.
	/// </summary>
	private Dictionary<Rules.PrefabGroupLayer, List<Rules.SceneNodeDescription>> m_sceneNodeTable = new Dictionary<Rules.PrefabGroupLayer, List<Rules.SceneNodeDescription>>();

	private CameraController m_cameraController = null;

	/// <summary>
	/// Filled by FindObjectsOfType in LoadLevelAssets; it stays null until then, and
	/// GetSceneSpawnNodeWithTag iterates it.
	/// </summary>
	private SpawnNode[] m_sceneSpawnNodes = null;

	/// <summary>
	/// Newest active node (the tail of the chain) for each layer. LoadLevelAssets seeds every layer
	/// with null, and ActivateNextNode reads it with the indexer, so the layer must have been
	/// seeded.
	/// </summary>
	public Dictionary<Rules.PrefabGroupLayer, CommonSceneNode> m_currentSceneNode = new Dictionary<Rules.PrefabGroupLayer, CommonSceneNode>();

	/// <summary>
	/// Increments once for each activated node, across all layers, and is stamped into m_index.
	/// </summary>
	private int m_levelPrefabIndex = 0;

	/// <summary>
	/// Kept as a float so half steps accumulate; CurrentLevel truncates. With a start of 1.0 and a
	/// step of 0.5, one group change gives 1.5 (level 1) and two give 2.0 (level 2).
	/// </summary>
	private float m_level = 1.0f;
	private float m_levelIncrease = 0.5f;

	// SkyBox
	private GameObject m_skybox;

	/// <summary>
	/// Filled in LoadLevelAssets with Dictionary.Add, so two LevelLayer components on the same
	/// layer throw.
	/// </summary>
	Dictionary<Rules.PrefabGroupLayer, LevelLayer> m_layerPositions = new Dictionary<Rules.PrefabGroupLayer, LevelLayer>(); // LayerPositions mapped by PrefabGroupLayer

	/// <summary>
	/// Every layer starts as null, so the first node activated on each layer counts as a change and
	/// raises m_level.
	/// </summary>
	Dictionary<Rules.PrefabGroupLayer, Rules.PrefabGroup> m_currentActivePrefabGroups = new Dictionary<Rules.PrefabGroupLayer, Rules.PrefabGroup>(); // used to determine if a change in level has occurred

	/// <summary>
	/// Keyed by prefab name. Nodes are never removed from these lists; m_occupied marks which ones
	/// are in use.
	/// </summary>
	Dictionary<string, List<CommonSceneNode>> m_levelNodePool = new Dictionary<string, List<CommonSceneNode>>();
	/// <summary>
	/// Holds the nodes created during LoadLevelAssets. PostEnvironmentLoad reads it once and then
	/// sets it to null.
	/// </summary>
	List<CommonSceneNode> m_levelNodesNeedingPostProcess = new List<CommonSceneNode>();

    /// <summary>
    /// FinalizeLoad enables every controller in this list; the list itself is never cleared here.
    /// </summary>
    public List<CharacterController> characterControllersAwaitingLoad = new List<CharacterController>();
	
	public Dictionary<string, List<Rules.StatusInstance>> abilityRegisteredStatuses = new Dictionary<string, List<Rules.StatusInstance>>();
	public Dictionary<string, List<RulesAbility>> abilityButtonLookup = new Dictionary<string, List<RulesAbility>>();

    public RulesStatusCollider.PoolManager statusColliderPool = null;

	/// <summary>
	/// Boost id mapped to the per-mission cap computed in SetMissionRestrictedBoosts; rebuilt from
	/// empty on each call.
	/// </summary>
	public Dictionary<int, ObfuscatedInt> playerBoosts = new Dictionary<int, ObfuscatedInt>();

    [HideInInspector]
    public List<Spline> m_activeSplines = new List<Spline>();

    // Active node dictionary... since we need to handle different prefabs per layer
    Dictionary<Rules.PrefabGroupLayer, List<CommonSceneNode>> m_activeSceneNodes = new Dictionary<Rules.PrefabGroupLayer, List<CommonSceneNode>>();
    
	private const int MAX_EVENT_NODES_PER_LEVEL = 500; // actual 192 on Level_1a
	/// <summary>
	/// Running sum of lane path lengths for registered GAMEPLAY nodes; it is the start distance of
	/// the next node and is never reduced when nodes are recycled.
	/// </summary>
	private float m_accumulatedSplineDistance = 0.0f;
	/// <summary>
	/// While true, RegisterEventNodes skips its partial sort and LoadLevelAssets sorts the whole
	/// list once. Initialize sets it to true.
	/// </summary>
	public bool SettingUpLevel = true;

	/// <summary>
	/// Reset to 0 in LoadLevelAssets, so event node IDs are unique only within one load.
	/// </summary>
	private int m_incrementingEventNodeID = 0;
	/// <summary>
	/// Must stay sorted by ascending dist, because ClearEventNodeTriggersInDistRange and
	/// EventNodeDistanceCheck stop or resume scanning based on that order.
	/// </summary>
	List<EventNode> m_eventNodeByDistance = new List<EventNode>(MAX_EVENT_NODES_PER_LEVEL);

	/// <summary>
	/// SpawnPlayers compares it with the upper-cased spawn player name, so it only matches when it
	/// is itself upper case.
	/// </summary>
	private string m_mainPlayerId = null;

	/// <summary>
	/// Denominator term in the elite chance formula in SetEliteRarityStatus.
	/// </summary>
	public float missionTotalDistance = 0.0f;

    /// <summary>
    /// Used as a stack: SetEliteEnemies appends ids, and SetEliteRarityStatus takes from the end.
    /// </summary>
    public List<int> eliteEnemies = new List<int>(0);
	public List<Rules.Status> enemyEventStatuses = new List<Rules.Status>(0);

	#region CollisionLayerMasks
    /// <summary>
    /// These three bitmasks are built in Initialize as 1 &lt;&lt; layer index for each named
    /// physics layer.
    /// </summary>
    public int characterCollisionLayerMask = 0;
    public int obstacleCollisionLayerMask = 0;
    public int allCollisionLayerMask = 0;
	#endregion

	#region WorldObjects
    GameObject m_worldObjects;
    /// <summary>
    /// Created on first access; Unity's null check on a destroyed object also triggers recreation.
    /// </summary>
    public GameObject WorldObjects
    {
        get
        {
            if (m_worldObjects == null)
            {
                m_worldObjects = new GameObject();
                m_worldObjects.name = "WorldObjects";
            }

            return m_worldObjects;
        }
    }
	#endregion

	public ComponentAccessor MainPlayer
	{
		get { return m_mainPlayer; }
	}

	public List<ComponentAccessor> Players
	{
		get { return m_players; }
	}

	public CameraController GameplayCamera
	{
		get { return m_cameraController; }
	}

	/// <summary>
	/// The setter stores the exact value, and the getter truncates toward zero.
	/// </summary>
	public int CurrentLevel
	{
		get { return (int)m_level; }
		set { m_level = value; }
	}

	public Rules.Scene SceneDefinition
	{
		get { return m_sceneDef; }
	}

	GameObject m_lightingRig;
	/// <summary>
	/// Set in LoadLevelAssets when the lighting rig asset exists; otherwise null.
	/// </summary>
	public GameObject LightingRig { get { return m_lightingRig; } }

	#region Chasing Enemies
	
	public List<CombatData> CampaignLevelEnemies = new List<CombatData>();
	/// <summary>
	/// Overwritten in Initialize from the tuning data.
	/// </summary>
	public int maxChasingOffScreenEnemies = 3;
	/// <summary>
	/// Update runs the chasing-enemy cap only when this countdown reaches zero, then resets it to
	/// delaybetweenCappingChasingEnemies (0.35 s).
	/// </summary>
	private float countdownCappingChasingEnemies = 0.0f;
	private float delaybetweenCappingChasingEnemies = 0.35f;
	#endregion

	#endregion
	
	/// <summary>
	/// Reads the tuning and event statuses, resolves the scene definition, builds the masks and
	/// creates the status collider pool. On a missing scene definition it returns before storing
	/// the main player id and the mission distance.
	/// </summary>
	public void Initialize(
		CommonLevelManagerCallbacks callbacks,
		string mainPlayerID
	)
	{
		maxChasingOffScreenEnemies = GameTuningData.Get().gameplayData.MaxChasingEnemies;

		enemyEventStatuses = CarnageOnlineManager.Instance.GetAllActiveEventEnemyStatuses();

		SettingUpLevel = true;
		m_callbacks = callbacks;

		// Looked up again in LoadLevelAssets; both places publish it to SessionData.currentScene.
		m_sceneDef = RulesManager.Instance().GetByName<Rules.Scene>(Singleton<GameManager>.Instance.SessionData.sceneDefinitionName);
		Singleton<GameManager>.Instance.SessionData.currentScene = m_sceneDef;

        characterCollisionLayerMask =
            (1 << LayerMask.NameToLayer("Character")) |
            (1 << LayerMask.NameToLayer("CharacterIgnoreRail")) |
            (1 << LayerMask.NameToLayer("CharacterCollider"));

        obstacleCollisionLayerMask =
            (1 << LayerMask.NameToLayer("ProjectileCollider")) |
            (1 << LayerMask.NameToLayer("Ground")) | 
            (1 << LayerMask.NameToLayer("CharacterCollider"));

        allCollisionLayerMask =
            (1 << LayerMask.NameToLayer("Character")) |
            (1 << LayerMask.NameToLayer("CharacterIgnoreRail")) |
            (1 << LayerMask.NameToLayer("CharacterCollider")) |
            (1 << LayerMask.NameToLayer("ProjectileCollider")) |
            (1 << LayerMask.NameToLayer("Ground"));		

        // Created before the scene definition check, so the pool exists even when Initialize bails
        // out.
        statusColliderPool = new RulesStatusCollider.PoolManager( Rules.GameTuningData.Get().statusColliderPoolSize, transform);

		if(m_sceneDef == null)
        {
			GARLETORDebug.LogError("<!> THERE IS NO SCENE DEFINITION NAME?!?!");
            return;
        }

        m_mainPlayerId = mainPlayerID;

        missionTotalDistance = Singleton<GameManager>.Instance.SessionData.GetCurrentMissionTotalDistance();
	}

    public void OnUnloadScene(TransitionManager.TransitionParams transition)
    {
		GetCallbacks<CommonLevelManagerCallbacks>().OnLeaveGameScene();
    }

	
	/// <summary>
	/// Players must already be spawned; only players with a RulesHandle get the level_start event,
	/// with the accessor passed as both source and target.
	/// </summary>
	public void StartLevel()
	{
		GetCallbacks<CommonLevelManagerCallbacks>().OnLevelStart(null);

		foreach(var PlayerAccessor in m_players)
		{
			var Handle = PlayerAccessor.go.GetComponent<RulesHandle>();
			
			if(Handle != null)
			{
				Handle.FireEvent("level_start", PlayerAccessor, PlayerAccessor);
			}
		}
	}

	public void QuitLevel()
	{
		// The quit callback receives an empty table.
		var AnonData = new Hashtable();

		GetCallbacks<CommonLevelManagerCallbacks>().OnLevelQuit(AnonData);
	}

	/// <summary>
	/// Calls the single-node version count times and keeps going even after it returns false.
	/// </summary>
	public void ActivateNextNode(Rules.PrefabGroupLayer layer, int count)
	{
		for(int index = 0; index < count; ++index)
		{
			ActivateNextNode(layer);
		}
	}

	/// <summary>
	/// Two modes. If the current tail's group has a negative count, the group is executed again and
	/// each result is drawn from the pool. Otherwise descriptions are popped from the layer queue
	/// until one yields a node. Each new node is then linked, rotated, positioned and registered.
	/// Returns false when the layer has no queue or no node could be produced.
	/// </summary>
	public bool ActivateNextNode(Rules.PrefabGroupLayer layer)
	{
		// prefab list - this scene node can have more than one prefab that needs to be added to the list
		if(!m_sceneNodeTable.ContainsKey(layer))
		{
			// this can happen for some layers that don't need to randomize their node
			return false;
		}
		List<Rules.SceneNodeDescription> prefabNamesList = m_sceneNodeTable[layer];
		List<Rules.SceneNodeDescription> prefabList = new List<Rules.SceneNodeDescription>();
		List<CommonSceneNode> sceneNodeList = new List<CommonSceneNode>();

		// Captured before the loop and advanced at its end, so several nodes added in one call
		// chain one after another.
		CommonSceneNode currentSceneNode = m_currentSceneNode[layer];
		if(currentSceneNode != null && currentSceneNode.prefabGroupDef.count < 0)
		{
			// Negative count marks a repeating group; Execute refills prefabList from the scene's
			// random source.
			currentSceneNode.prefabGroupDef.Execute(prefabList, m_sceneDef.Rand, null, null);

			// index only advances when a node is kept, and failed entries are removed, so
			// prefabList and sceneNodeList stay aligned index for index.
			for(int index = 0; index < prefabList.Count; )
			{
				CommonSceneNode reusedNode = ReuseSceneNode(prefabList[index].prefabName);
				if(reusedNode == null)
				{
					prefabList.RemoveAt(index);
					continue;
				}
				sceneNodeList.Add(reusedNode);
				++index;
			}
		}
		else
		{
			// A description whose prefab cannot be created is discarded for good; the loop stops
			// at the first success, so this branch adds at most one node.
			while(prefabNamesList.Count > 0)
			{
				Rules.SceneNodeDescription nextPrefab = prefabNamesList[0];
				prefabNamesList.RemoveAt(0);

				CommonSceneNode newSceneNode = ReuseSceneNode(nextPrefab.prefabName);
				if(newSceneNode != null)
				{
					prefabList.Add(nextPrefab);
					sceneNodeList.Add(newSceneNode);
					break;
				}
			}
		}

		int prefabCount = sceneNodeList.Count;
		if(prefabCount == 0)
		{
			return false;
		}

		for(int index = 0; index < prefabCount; ++index)
		{
			CommonSceneNode newSceneNode = sceneNodeList[index];
			Rules.SceneNodeDescription prefabData = prefabList[index];

			newSceneNode.m_index = m_levelPrefabIndex++;

			// Add this node to our list of active scene nodes
			if(!m_activeSceneNodes.ContainsKey(layer))
			{
				m_activeSceneNodes.Add(layer, new List<CommonSceneNode>());
			}
			m_activeSceneNodes[layer].Add(newSceneNode);

			// Records the node as the layer's tail and stamps its layer, which DeactivateNode
			// later uses to find its active list.
			if(m_currentSceneNode[layer] == null || m_currentSceneNode[layer] != newSceneNode)
			{
				m_currentSceneNode[layer] = newSceneNode;
				newSceneNode.m_layer = layer;
			}
			
			// The first node on a layer sits at the LevelLayer marker; later nodes override this
			// from the previous node.
			Vector3 spawnPosition = m_layerPositions[layer].transform.position;

			if(currentSceneNode != null)
			{
				currentSceneNode.m_next = newSceneNode;
				newSceneNode.m_prev = currentSceneNode;

                // Rotate to align to forward position
                {
                    // Both forwards are flattened to XZ, and the sign of Cross(B, A).y gives the
                    // turn direction. With A=(1,0,0) and B=(0,0,1), the angle is 90 and Cross(B,
                    // A).y is 1, so the node turns +90 and its start faces A.
                    Transform currentEnd = currentSceneNode.GetLastControlPoint();
                    Transform newStart = newSceneNode.GetFirstControlPoint();

                    Vector3 A = currentEnd.forward;
                    Vector3 B = newStart.forward;

                    A.y = 0.0f;
                    B.y = 0.0f;

                    float _angle = Vector3.Angle(A, B);
                    if (Vector3.Cross(B, A).y < 0)
                    {
                        _angle = -_angle;
                    }

                    newSceneNode.transform.Rotate(this.transform.up, _angle);
                }

				// find last active in current - spawn start in new position + that node's transform offset
				spawnPosition = currentSceneNode.GetLastControlPoint().position;
				// Offsets by the first control point's distance from the node origin, measured
				// after rotation. With the node at the origin, its first point at (0,0,-5) and the
				// previous last point at (100,0,0), the node lands at (100,0,5) and its first
				// point meets (100,0,0).
				spawnPosition -= newSceneNode.GetFirstControlPoint().position - newSceneNode.transform.position;
			}

            newSceneNode.transform.position = spawnPosition;

			// A change of prefab group between consecutive nodes raises the difficulty level by
			// m_levelIncrease.
			if(m_currentActivePrefabGroups[layer] != prefabData.prefabGroupPointer)
			{
				m_level += m_levelIncrease;
			}

			newSceneNode.SetSpawnPolicyList(prefabData.prefabGroupPointer.instanceSpawnPolicyList);
			newSceneNode.SetCameraPolicList(prefabData.prefabGroupPointer.cameraPolicyList);
			newSceneNode.prefabGroupDef = prefabData.prefabGroupPointer;
			newSceneNode.musicTrigger = prefabData.prefabGroupPointer.musicTrigger;
			m_currentActivePrefabGroups[layer] = prefabData.prefabGroupPointer;
			// Runs after m_layer and the position are set, because registration checks the layer.
			RegisterEventNodes(newSceneNode);		
			currentSceneNode = newSceneNode; // update for next node
		}

		return true;
	}

    /// <summary>
    /// Recycles the oldest node of the layer, found by walking back from the tail.
    /// </summary>
    public void DeactivateNode(Rules.PrefabGroupLayer layer)
    {
        DeactivateNode(GetFirstActiveSceneNode(layer));
    }

    /// <summary>
    /// m_activeSceneNodes must already hold an entry for the node's layer, or the indexer throws.
    /// </summary>
    public void DeactivateNode(CommonSceneNode node)
    {
        if(node != null)
        {
            RecycleSceneNode(node);
			m_activeSceneNodes[node.m_layer].Remove(node);
        }
    }

	/// <summary>
	/// Returns the first spawn node whose tag matches, or null; requires LoadLevelAssets to have
	/// filled the array.
	/// </summary>
	public SpawnNode GetSceneSpawnNodeWithTag(string tag)
	{
		SpawnNode node = null;
		foreach (SpawnNode node_ in m_sceneSpawnNodes)
		{
			if(node_.m_spawnTag.Equals(tag))
			{
				node = node_;
				break;
			}
		}

		return node;
	}

	/// <summary>
	/// Takes x and y from the named object and keeps the spawned object's z. A missing object
	/// leaves the position unchanged.
	/// </summary>
	void SetCustomStartLocation(string location, ref GameObject spawnedObject)
	{
		GameObject customLocation = GameObject.Find(location);
		if(customLocation != null)
		{
			Vector3 currentPos = spawnedObject.transform.position;
			currentPos.x = customLocation.transform.position.x;
			currentPos.y = customLocation.transform.position.y;
			spawnedObject.transform.position = currentPos;
		}
	}

	/// <summary>
	/// At quality level 0, fog end is capped at 75 while the start/end ratio is kept. For example,
	/// start 50 and end 150 give a ratio of 1/3, so the result is end 75 and start 25.
	/// </summary>
	void GetFogStartAndEnd(out float fogStart, out float fogEnd)
	{
		fogStart = m_sceneDef.fogStart;
		fogEnd   = m_sceneDef.fogEnd;
		if(QualitySettings.GetQualityLevel() == 0)
		{
			float maxDist  = 75f;
			float fogRatio = fogStart/fogEnd;
			fogEnd   = Mathf.Min(maxDist, fogEnd);
			fogStart = fogEnd * fogRatio;
		}
	}
	/// <summary>
	/// Instantiates a prefab from Level/ and adds it to the pool. It applies scene fog to the
	/// materials, trims detail at low quality, and strips animators from nodes without skinned
	/// meshes. Returns null for an empty name, a missing asset, or an asset lacking
	/// CommonSceneNode.
	/// </summary>
	CommonSceneNode CreateSceneNode(string prefabName)
	{
		CommonSceneNode levelNode = null;
		
		if(!String.IsNullOrEmpty(prefabName))
        {
            var asset = Singleton<AssetManager>.Instance.GetAsset(prefabName, "Level/");

			if (asset == null)
				return null;

			GameObject nodeObject = Instantiate (asset) as GameObject;
			nodeObject.SetActive (true);

			levelNode = nodeObject.GetComponent<CommonSceneNode> ();

            // Automatically destroy objects that dont have prefabs
            if (levelNode == null)
            {
				GARLETORDebug.LogError("<!> Why does asset ... " + UnityObjectNameCache.GetName(asset) + " not have a SceneNode.cs component?");
                Destroy(nodeObject);
                return null;
            }

            
			if (!m_levelNodePool.ContainsKey (prefabName)) 
			{
				
				m_levelNodePool.Add(prefabName, new List<CommonSceneNode> ());
			}

			// Added to the pool before the fog setup; callers set m_occupied themselves
			// (ReuseSceneNode sets it, RecycleSceneNode clears it).
			m_levelNodePool [prefabName].Add (levelNode);

			// Fog should be somewhere else
			float fogStart, fogEnd;
			GetFogStartAndEnd(out fogStart, out fogEnd);
			// fogColor must hold at least four comma-separated numbers (r, g, b, a).
			// Convert.ToSingle parses them with the invariant culture.
			string[] fogColorStrings = m_sceneDef.fogColor.Split (',');
			Color fogColor = new Color (System.Convert.ToSingle (fogColorStrings [0], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle (fogColorStrings [1], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle (fogColorStrings [2], System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToSingle (fogColorStrings [3], System.Globalization.CultureInfo.InvariantCulture));

			Renderer[] renderers = nodeObject.GetComponentsInChildren<Renderer>();
			foreach(Renderer rend in renderers)
			{
				// At the lowest quality, objects whose names start with rocks or light are hidden.
				if(QualitySettings.GetQualityLevel() == 0)
				{
					if(UnityObjectNameCache.GetName(rend.gameObject).StartsWith("rocks")
						|| UnityObjectNameCache.GetName(rend.gameObject).StartsWith("light")
					)
						rend.gameObject.SetActive(false);
				}

				// Only the first DetailFog material on each renderer gets a DynamicShaderLOD
				// component.
				bool addDynamicShaderLOD = false;
				foreach(Material mat in rend.materials)
				{
					if(mat.HasProperty ("_FogStart"))
					{
						mat.SetFloat ("_FogStart", fogStart);
						mat.SetFloat ("_FogEnd", fogEnd);
						mat.SetColor ("_FogColor", fogColor);
					}
					if(!addDynamicShaderLOD && UnityObjectNameCache.GetName(mat.shader).Contains("GARLETOR/DetailFog"))
					{
						addDynamicShaderLOD = true;
						DynamicShaderLOD dynamicLOD = rend.gameObject.AddComponent<DynamicShaderLOD>();
						dynamicLOD.fullShader    = mat.shader;
						dynamicLOD.reducedShader = Shader.Find("GARLETOR/FlatFog");
						// With fogEnd 150, 150*0.4 is 60, so the distance floors at 65; with
						// fogEnd 200 it is 80.
						dynamicLOD.lodDistance   = System.Math.Max(65, fogEnd * 0.4f);	// switch to the flat fog shader after this dist for a speed bump
					}
				}
			}
			
			// Make sure we don't have any environmental animators delaying the scene preload.
			var Animators = nodeObject.GetComponentsInChildren<Animator>();
			// The skinned mesh query covers the whole node and is the same on every pass, so
			// either every animator is destroyed or none is.
			foreach(var a in Animators)
			{
				// World objects don't need animators. Skinned mesh renderer does
				var Renderers = nodeObject.GetComponentsInChildren<SkinnedMeshRenderer>();
				
				if(Renderers.Length == 0)
				{
					Destroy(a);
				}
			}
		}

		return levelNode;
	}

	/// <summary>
	/// Hands out the first unoccupied pooled node for the name, creating one if none is free. The
	/// node is reset, marked occupied and activated.
	/// </summary>
	CommonSceneNode ReuseSceneNode(string prefabName)
	{
		CommonSceneNode levelNode = null;
		
		if (!m_levelNodePool.ContainsKey (prefabName)) 
		{
			
			m_levelNodePool.Add(prefabName, new List<CommonSceneNode> ());
		}

		foreach (CommonSceneNode node in m_levelNodePool[prefabName]) 
		{
			if (node.m_occupied == false) 
			{
				levelNode = node;
				break;
			}
		}

		if (levelNode == null) 
		{
			levelNode = CreateSceneNode(prefabName);

		} 


		
		if (levelNode != null) 
		{
			levelNode.Reuse();
			levelNode.m_occupied = true;
			levelNode.gameObject.SetActive(true);
		} 

		// Invoked even when creation failed, in which case the callback receives null.
		RulesManager.Instance().callbacks.ReuseCommonNode(levelNode);
		
		return levelNode;
	}

	/// <summary>
	/// Unlinks both neighbours so that no live node points at a pooled one, then frees and hides
	/// the node and drops its event nodes. LoadLevelAssets also uses this to park freshly created
	/// nodes.
	/// </summary>
	void RecycleSceneNode(CommonSceneNode node)
	{
		// Remove cross reference
		if(node.m_next != null)
		{
			node.m_next.m_prev = null;
		}
		if(node.m_prev != null)
		{
			node.m_prev.m_next = null;
		}
		node.m_next = null;
		node.m_prev = null;

		node.Recycle();
		node.m_occupied = false;
		node.gameObject.SetActive (false);

		UnregisterEventNodes(node);
	}

    /// <summary>
    /// Walks m_prev from the layer's tail to the head. Recycling clears the neighbour links, so the
    /// head is the oldest node still linked.
    /// </summary>
    public CommonSceneNode GetFirstActiveSceneNode(Rules.PrefabGroupLayer layer)
    {
        CommonSceneNode node = null;

        if(m_currentSceneNode != null)
        {
            node = m_currentSceneNode[layer];
            if(node != null)
            {
                while(node.m_prev != null)
                {
                    node = node.m_prev;
                }
            }
            else
            {
				GARLETORDebug.LogError("No valid scene nodes for layer: " + layer);
            }
        }

        return node;
    }

    /// <summary>
    /// Layers without a LevelLayer marker report the origin.
    /// </summary>
    public Vector3 GetLevelLayerStartingPosition(Rules.PrefabGroupLayer layer)
    {
        if(m_layerPositions.ContainsKey(layer))
        {
            return m_layerPositions[layer].transform.position;
        }
        
        return Vector3.zero;
    }

	/// <summary>
	/// Compares squared distances to skip square roots. Splines with fewer than two points
	/// contribute nothing, and both outputs stay null if no point was checked.
	/// </summary>
	public void GetClosestSplineFromPosition(Vector3 position, out Spline spline, out Transform node)
	{
		Spline closestSpline = null;
		Transform closestNode = null;
		float closestDistance = 0;

        foreach(Spline s in m_activeSplines)
        {
            // use < instead of <= to make sure we don't check the last node unnecessarily
            for(int i = 0; i < s.m_controlPoints.Length - 1; i++)
            {
                float distance = Vector3.SqrMagnitude(s.m_controlPoints[i].position - position);

                if(closestNode == null || distance < closestDistance)
                {
                    closestSpline = s;
                    closestNode = s.m_controlPoints[i];
                    closestDistance = distance;
                }
            }
        }

        spline = closestSpline;
        node = closestNode;
	}

	/// <summary>
	/// Only GAMEPLAY nodes are registered. Each event node sits at the accumulated distance plus
	/// its percentage of its lane's length. For example, accumulated 300, 25 percent and a path of
	/// 80 give 320. The total then grows by the first non-null lane's length.
	/// </summary>
	public void RegisterEventNodes(CommonSceneNode sceneNode)
    {
		if(sceneNode.m_layer == Rules.PrefabGroupLayer.GAMEPLAY)
		{
			sceneNode.DistanceValue = m_accumulatedSplineDistance;

			// Register event node with the callbacks
			Spline level0Spline = null;

			int startIndex = m_eventNodeByDistance.Count;
			
			// 'lane' 0 is the main spline path
			// other lanes can be traversed and contain their own Event Nodes
			foreach(var laneData in sceneNode.m_laneData)
			{
				if(laneData != null)
				{
					Spline spline = laneData.splinePath;

					// The first non-null lane is treated as the main path whose length advances
					// the running distance.
					if(level0Spline == null)
						level0Spline = spline;

					foreach(var eventNodeData in laneData.eventNodes)
					{
						if(eventNodeData.eventNode != null)
						{
							float eventNodeDistance = m_accumulatedSplineDistance;
							eventNodeDistance += ((eventNodeData.splinePercentage * 0.01f) * spline.PathLength);

							eventNodeData.eventNode.m_ID = m_incrementingEventNodeID++;
							eventNodeData.eventNode.dist = eventNodeDistance;
							m_eventNodeByDistance.Add(eventNodeData.eventNode);

                            m_callbacks.RegisterEventNodeCallback(eventNodeData, spline);
						}
						else
						{
							GARLETORDebug.LogError("Invalid eventNode = " + eventNodeData + " on prefab " + UnityObjectNameCache.GetName(sceneNode.gameObject));
						}
					}
				}
			}

			// After setup only the newly appended range is sorted. The list stays ordered as long
			// as new nodes lie past earlier ones, which holds when percentages stay within 0 to
			// 100.
			if(!SettingUpLevel) {
				m_eventNodeByDistance.Sort(startIndex, m_eventNodeByDistance.Count - startIndex, eventNodeComparer);
			}

			if(level0Spline != null)
			{
				// when the scene node is activated the spline path becomes active
				m_accumulatedSplineDistance += level0Spline.PathLength;
			}
		}
    }

	/// <summary>
	/// Removes every lane's event nodes whatever the layer; nodes not in the list are ignored by
	/// List.Remove.
	/// </summary>
	public void UnregisterEventNodes(CommonSceneNode sceneNode)
	{
		var laneCount = sceneNode.GetLaneCount();
		for(var index=0;index<laneCount;++index)
		{
			CommonSceneNode.LaneData laneData = sceneNode.GetLaneData(index);
			if(laneData != null)
			{
				foreach(var eventNode in laneData.eventNodes)
				{
					m_eventNodeByDistance.Remove(eventNode.eventNode);
				}
			}
		}
	}

	public void ClearEventNodeTriggersInDistRange(GameObject affected, float distMin, float distMax, string eventTrigger)
	{
		// -1 means no upper bound.
		if(distMax == -1)
		{
			distMax = float.MaxValue;
		}

		for(int i=0;i<m_eventNodeByDistance.Count;++i)
		{
			EventNode eventNode = m_eventNodeByDistance[i];
			// The range is open at both ends. The early exit relies on the list being sorted, and
			// a node exactly at distMax neither gets cleared nor stops the scan.
			if(eventNode.dist > distMin && eventNode.dist < distMax)
            {
				eventNode.ClearTriggeredEventsByName(affected, eventTrigger);
            }
			else if(eventNode.dist > distMax)
			{
				break;
			}
		}
	}

    /// <summary>
    /// Collects nodes at or before the distance, starting at searchIndex, that have not yet
    /// triggered eventName for eventParent. It returns the index of the first node beyond the
    /// distance, for the next call to resume from. With dists [10,20,30], a distance of 25 and an
    /// index of 0, it collects up to two nodes and returns 2.
    /// </summary>
    public int EventNodeDistanceCheck(GameObject eventParent, string eventName, float distance, int searchIndex, out List<EventNode> eventNodes)
    {
        eventNodes = new List<EventNode>();

        for(int i = searchIndex; i < m_eventNodeByDistance.Count; i++)
        {
            EventNode eventNode = m_eventNodeByDistance[i];
            if(distance >= eventNode.dist)
            {
                if(!eventNode.GetTriggeredEventList(eventParent).Contains(eventName))
                {
                    eventNodes.Add(eventNode);
                }
            }
            else
            {
                return i;
            }
        }

        return m_eventNodeByDistance.Count;
    }

	public T GetCallbacks<T>()
		where T : CommonLevelManagerCallbacks
	{
		// Unchecked cast; a callbacks object of another type throws InvalidCastException.
		return (T)m_callbacks;
	}


	public float GetDistOfEventNode(EventNode node)
	{
		return node.dist;
	}

    public List<CommonSceneNode> GetActiveNodes(Rules.PrefabGroupLayer layer)
    {
        // Throws if no node was ever activated on this layer.
        return m_activeSceneNodes[layer];
    }
	
	/// <summary>
	/// Caps each boost listed on the character at the smaller of the server inventory count and the
	/// rules modifier; for example, inventory 5 and modifier 3 give 3. A repeated boost id makes
	/// Dictionary.Add throw.
	/// </summary>
	public void SetMissionRestrictedBoosts(GameObject character)
	{
		playerBoosts.Clear();
		ObjectDescription characterInfo = character.GetComponent<ObjectDescription>();
		
		Rules.Object charObject = characterInfo.ObjectDefinitionReference;
		
		for (int i = 0, len = charObject.boostDataList.Count; i < len; ++i)
		{
			// Go thru each available boost from rules
			BoostDescription boostDesc = RulesManager.Instance().GetByName<BoostDescription>(charObject.boostDataList[i].boost);

			// get the number from the server..
			int numInInventory = CarnageOnlineManager.Instance.Client.GetActiveCharacterBoostQuantity(boostDesc.name);
			
			// apply any rules modifiers to determine this mission's max usage for this boost
			int maxModifier = (int)characterInfo.rulesMixin.GetModifier(boostDesc.modifierLimiter);
			
			// the restriction is the lesser of modifier and inventory count
			int maxAmount = Math.Min(numInInventory, maxModifier);

			playerBoosts.Add(boostDesc.id, new ObfuscatedInt(maxAmount));
		}
	}

	/// <summary>
	/// This handles all of the misc. nuances that the contained code deals with.
	/// It uses remote rules, and then those are overriden by scene rules.
	/// It handles both music objects and ambience objects.
	/// </summary>
	public void PlayLevelMusic()
	{
		Audio.AudioManager.Instance.InstantiateAudioControllerPrefab("AudioController_Game", "Prefabs/");
		if(Singleton<GameManager>.Exists && Singleton<GameManager>.Instance.SavedData != null)
			Singleton<GameManager>.Instance.SavedData.settingsData.UpdateAudioControllerVolume();

		// level specific music/ambient data
		if (m_sceneDef.musicTrigger != null)
		{
			Audio.AudioManager.Instance.AddMusicTrigger(m_sceneDef.musicTrigger);
		}

		Audio.AudioManager.Instance.stopLoopingMusic = false;
		Audio.AudioManager.Instance.PauseMusic();
		Audio.AudioManager.Instance.UnPauseMusic();
	}

	
	/// <summary>
	/// Spawns the players from the inventory onto the level.
	/// </summary>
	public void SpawnPlayers()
	{
		// Players are spawned in the order of the current game mode's spawn list.
		List<PlayerSpawn> spawnList = Singleton<GameModeManager>.Instance.CurrentGameMode.playerSpawnList;

		foreach(PlayerSpawn spawn in spawnList)
		{
			GameObject character = null;

			
			// Upper-cased before the comparison, so m_mainPlayerId must already be upper case to
			// match.
			bool IsMainPlayer = spawn.player.ToUpper().Equals(m_mainPlayerId);

			// setting - I believe only the main player gets any custom components
			// but the other players are in global scope so we know about mods
			// so simplify here if possible
			GameModeManager.PlayerSetting settings = Singleton<GameModeManager>.Instance.GetPlayerSetting(spawn, IsMainPlayer);


			// First spawn body from the delegate callback
			// the client will setup its version of player spawn
			character = GetCallbacks<CommonLevelManagerCallbacks>().SpawnPlayer(
				spawn, 
				settings);

			// add any additional components to the already spawned object
			// These components will still get messages, but they
			// are associated with various types of game rules
			if(settings.m_components != null)
			{
				foreach(var compType in settings.m_components)
				{
					// Extra components are added after the client callback spawns the body, and
					// before the accessor is fetched and setup runs.
					character.AddComponent(compType);
				}
			}

			ComponentAccessor characterHandle = ComponentAccessor.GetAccessor(character);

			// Keep track of main player separate from any other characters
			if (IsMainPlayer)
			{
				// Only the main player gets mission boost caps, and it is always kept at index 0
				// of m_players.
				SetMissionRestrictedBoosts(character);
				m_mainPlayer = characterHandle;
				m_players.Insert(0, characterHandle);
			}
			else
			{
				m_players.Add(characterHandle);
			}

			GetCallbacks<CommonLevelManagerCallbacks>().SetupPlayer(spawn, character, settings.m_level);
			character.GetComponent<EntityController>().OnPlayerSpawned(null);

			CombatData combatData = characterHandle.combatData;
			// Preload is queued with the combat data after setup and spawn callbacks have run.
			LoadHelper.Preload(combatData);

			if(!String.IsNullOrEmpty(spawn.location))
			{
				// Applied last, after setup, so the x and y override is not undone by the
				// callbacks above.
				SetCustomStartLocation(spawn.location, ref character);
			}
		}
	}

	/// <summary>
	/// Assets that live in the scene's bundle that need to be preloaded.
	/// </summary>
	public void PreloadLevelAssets()
	{
		// Queues assets for loading only; LoadLevelAssets later instantiates them with GetAsset
		// using the same names and folders.
		if(m_sceneDef.skybox != null && !string.IsNullOrEmpty(m_sceneDef.skybox.texture))
		{
			// Preload the sky box asset
			Singleton<AssetManager>.Instance.PreloadAsset("SkyBox", string.Empty);
			Singleton<AssetManager>.Instance.PreloadAsset(m_sceneDef.skybox.texture, "Textures/");
		}

		//Preload the LightingRig asset
		string LightingRigEffect = m_sceneDef.data.GetMaybe("LightingRig");
		int effectLevel = 0;

		if(Singleton<GameManager>.Instance.SessionData.currentChallengeGameplay != null)
		{
			// When several challenge entries define lightingRigEffect, the last one in the list
			// wins over the scene's own rig.
			for(int i = 0, len = Singleton<GameManager>.Instance.SessionData.currentChallengeGameplay.Count; i < len; i++)
			{
				Rules.ChallengeGameplay gameplay = Singleton<GameManager>.Instance.SessionData.currentChallengeGameplay[i];
				string effect = gameplay.data.GetMaybe("lightingRigEffect");
				if (effect != null)
				{
					LightingRigEffect = effect;
				}
			}
		}

        if (effectLevel > 0)
        {
            string eligibleLightingRigEffect = m_sceneDef.data.GetMaybe("LightingRig" + effectLevel.ToString());
            if (!string.IsNullOrEmpty(eligibleLightingRigEffect))
            {
                LightingRigEffect = eligibleLightingRigEffect;
            }
        }

		if(!string.IsNullOrEmpty(LightingRigEffect))
		{
			Singleton<AssetManager>.Instance.PreloadAsset(LightingRigEffect, "LightingRigs/");
		}

		//Preload VFX that need to parented to the camera.
		string CameraVFX = m_sceneDef.data.GetMaybe("CameraVFX");
		if(!string.IsNullOrEmpty(CameraVFX))
			Singleton<AssetManager>.Instance.PreloadAsset(CameraVFX, "VFX/env/");

		//preload via scene node prefabs
		//preload the level using the storyboard definitions
		List<string> prefabList = m_sceneDef.GetStringListOfAllAssets();

		// Every prefab the scene can use is preloaded from Level/, matching the folder
		// CreateSceneNode reads from.
		for(int p = 0, pend = prefabList.Count; p < pend; ++p)
		{
			Singleton<AssetManager>.Instance.PreloadAsset(prefabList[p], "Level/");
		}
	}

	/// <summary>
	/// Loads the level prefabs and positions them properly to match the level editor design.
	/// </summary>
	public void LoadLevelAssets()
	{
		// Resolves the scene definition again and returns early when it is missing, before any
		// pool or layer state is touched.
		m_sceneDef = RulesManager.Instance().GetByName<Rules.Scene>(Singleton<GameManager>.Instance.SessionData.sceneDefinitionName);
		Singleton<GameManager>.Instance.SessionData.currentScene = m_sceneDef;
		if(m_sceneDef == null)
		{
			GARLETORDebug.LogError("<!> THERE IS NO SCENE DEFINITION NAME?!?!");
			return;
		}

		// Restarting IDs here keeps them unique within this load.
		m_incrementingEventNodeID = 0;

		m_sceneSpawnNodes = FindObjectsOfType(typeof(SpawnNode)) as SpawnNode[];
		
		LevelLayer [] objLevelLayer = FindObjectsOfType(typeof(LevelLayer)) as LevelLayer[];
		if(objLevelLayer == null || objLevelLayer.Length == 0)
		{
			GARLETORDebug.LogError("Could not find any layer positions");
			return;
		}
		
		for(int i = 0, len = objLevelLayer.Length; i < len; i++)
		{
			// Dictionary.Add throws if a second load runs without clearing these maps, or if two
			// markers share a layer.
			m_layerPositions.Add(objLevelLayer[i].m_prefabGroupLayer, objLevelLayer[i]);
		}

		m_cameraController = FindObjectOfType(typeof(CameraController)) as CameraController;

		// Resets the seed before ExecuteLayer and Execute draw from m_sceneDef.Rand, so each load
		// starts from the same random state.
		m_sceneDef.ResetRandomSeed();
		m_sceneDef.Reset();

		m_levelIncrease = m_sceneDef.levelIncrease;
		
		if(m_sceneDef.skybox != null && !string.IsNullOrEmpty(m_sceneDef.skybox.texture))
		{
			m_skybox = Instantiate(Singleton<AssetManager>.Instance.GetAsset("SkyBox", string.Empty)) as GameObject;
			m_skybox.GetComponent<Skybox>().SetTexture(Singleton<AssetManager>.Instance.GetAsset(m_sceneDef.skybox.texture, "Textures/") as Texture);
		}

		string LightingRigEffect = m_sceneDef.data.GetMaybe("LightingRig");
        int effectLevel = 0;

        if(Singleton<GameManager>.Instance.SessionData.currentChallengeGameplay != null)
        {
            for(int i = 0, len = Singleton<GameManager>.Instance.SessionData.currentChallengeGameplay.Count; i < len; i++)
            {
                Rules.ChallengeGameplay gameplay = Singleton<GameManager>.Instance.SessionData.currentChallengeGameplay[i];
                string effect = gameplay.data.GetMaybe("lightingRigEffect");
                if (effect != null)
                {
                    LightingRigEffect = effect;
                }
            }
        }

        if (effectLevel > 0)
        {
            string eligibleLightingRigEffect = m_sceneDef.data.GetMaybe("LightingRig" + effectLevel.ToString());
            if (!string.IsNullOrEmpty(eligibleLightingRigEffect))
            {
                LightingRigEffect = eligibleLightingRigEffect;
            }
        }

		if(!string.IsNullOrEmpty(LightingRigEffect))
		{
			var asset = Singleton<AssetManager>.Instance.GetAsset(LightingRigEffect, "LightingRigs/");

			if (asset != null)
			{
				GameObject lightingRig = Instantiate (asset) as GameObject;

				m_lightingRig = lightingRig;
			}
		}

		//Camera VFX need to be parented to the camera
		string CameraVFX = m_sceneDef.data.GetMaybe("CameraVFX");
		if(!string.IsNullOrEmpty(CameraVFX))
		{
			var asset = Singleton<AssetManager>.Instance.GetAsset(CameraVFX, "VFX/env/");
			if (asset != null)
			{
				GameObject VFXgo = Instantiate (asset) as GameObject;
				VFXgo.transform.parent = Singleton<LevelManager>.Instance.GameplayCamera.gameObject.transform;
				VFXgo.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			}
		}

        //which prefab groups will we use (per layer)

    
		var layers = m_sceneDef.GetLayers();
		foreach(var layer in layers)
        {

			// Seeds null entries so that ActivateNextNode's indexers find every layer; Add throws
			// on a second load.
			m_currentSceneNode.Add(layer, null);
			m_sceneNodeTable.Add(layer, null);
			m_currentActivePrefabGroups.Add(layer, null);
			
            // store the valid prefab group list
			m_sceneNodeTable[layer] = m_sceneDef.ExecuteLayer(layer);

			foreach(var prefabDef in m_sceneNodeTable[layer])
			{
				// Spawn policy counters restart for every prefab group queued on the layer.
				foreach(var spawnPolicy in prefabDef.prefabGroupPointer.instanceSpawnPolicyList)
				{
					spawnPolicy.ResetInstanceValues();
				}
			}
        }
		
		List<string> prefabList = m_sceneDef.GetStringListOfAllAssets();

		// Each prefab is created once and immediately recycled, so the pool starts with one
		// inactive node per listed name.
		m_levelNodesNeedingPostProcess.Capacity = prefabList.Count;
		//preload the level using the storyboard definitions
		for(int p = 0, pend = prefabList.Count; p < pend; ++p)
		{
			var levelNode = CreateSceneNode(prefabList[p]);
			if(levelNode == null)
			{
				continue;
			}
			m_levelNodesNeedingPostProcess.Add(levelNode);
			RecycleSceneNode(levelNode);
		}
		
		foreach(var layer in layers)
        {
            // Builds the first preloadCount segments per layer while SettingUpLevel suppresses
            // per-node sorting.
            ActivateNextNode(layer, m_sceneDef.preloadCount);    
        }

		GetCallbacks<CommonLevelManagerCallbacks>().SetupCollectables();
		
		// One full sort replaces the partial sorts skipped during setup.
		m_eventNodeByDistance.Sort(eventNodeComparer);

		float fogStart, fogEnd;
		GetFogStartAndEnd(out fogStart, out fogEnd);

		// -1 means derive the clip plane from fog: with fogEnd 75 it becomes 85.
		if (m_sceneDef.farClipPlane != -1.0f) 
		{
			Singleton<LevelManager>.Instance.GameplayCamera.camera.farClipPlane = m_sceneDef.farClipPlane;
		} 
		else 
		{
			Singleton<LevelManager>.Instance.GameplayCamera.camera.farClipPlane = fogEnd + 10.0f;
		}

		// Subscribes each time LoadLevelAssets completes this far, so repeated loads add duplicate
		// handlers.
		GetCallbacks<CommonLevelManagerCallbacks>().OnLevelComplete += GetCallbacks<CommonLevelManagerCallbacks>().levelEvent_OnLevelComplete;
		GetCallbacks<CommonLevelManagerCallbacks>().OnLevelQuit += GetCallbacks<CommonLevelManagerCallbacks>().levelEvent_OnLevelQuit;
		
        string analyticsString = string.Format( "Starting Gameplay: Quality: {0} farClip: {1}", QualitySettings.GetQualityLevel(), Singleton<LevelManager>.Instance.GameplayCamera.camera.farClipPlane);
	}

	/// <summary>
	/// Must run once, after LoadLevelAssets. It passes true so inactive pooled nodes are included,
	/// and then drops the list.
	/// </summary>
	public void PostEnvironmentLoad(List<LevelObject> environmentLevelObjects)
	{
		foreach (CommonSceneNode levelNode in m_levelNodesNeedingPostProcess)
		{
			environmentLevelObjects.AddRange(levelNode.transform.GetComponentsInChildren<LevelObject>(true));
		}

		m_levelNodesNeedingPostProcess = null;
	}

	/// <summary>
	/// The lighting rig is notified before the scene-enter callback, and character controllers are
	/// re-enabled last.
	/// </summary>
	public void FinalizeLoad()
	{
		if(LightingRig != null)
		{
			LightingRig.GetComponent<ShaderManager>().OnLightingInitializationComplete();
		}
		
		GetCallbacks<CommonLevelManagerCallbacks>().OnEnterGameScene();
		
		foreach (CharacterController characterController in characterControllersAwaitingLoad)
		{
			characterController.enabled = true; // restore activation state
		}
	}
		
	/// <summary>
	/// Seeds the random source from the match id, cast to int, so every client in the match rolls
	/// the same elites. The roll count is the challenge base plus the rules modifier; results that
	/// are not positive integers are dropped.
	/// </summary>
	public void SetEliteEnemies()
	{
		Rules.Challenge challenge = Singleton<GameManager>.Instance.SessionData.currentChallenge;
		ComponentAccessor characterHandle = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject;
		Rules.RulesMixin rulesMixin = characterHandle.combatData.rulesMixin;

		long seedVal = long.Parse(CarnageOnlineManager.Instance.Client.MatchesClient.currentMatchId);
		GARLETORRandom random = new GARLETORRandom((int)seedVal);

		int eliteChances = challenge.eliteNumberChance + (int)(rulesMixin.GetModifier(Rules.ModifierType.EliteNumberChance));
		for(int i=0;i<eliteChances;++i)
		{
			var enemyElites = challenge.eliteEnemyChance.Execute(CurrentLevel, characterHandle.go, random);
			for(int j=0,jend=enemyElites.Count;j<jend;++j)
			{
				int eliteId = 0;
				int.TryParse(enemyElites[j], out eliteId);
				if(eliteId > 0)
				{
					eliteEnemies.Add(eliteId);
				}
			}
		}
	}

	/// <summary>
	/// Chance is distance travelled / (weight * mission distance). For example, 500 / (2 * 1000) is
	/// 0.25; at 1 or more every roll hits. A hit pops the last queued elite id.
	/// </summary>
	public void SetEliteRarityStatus(ComponentAccessor accessor)
	{
		if(eliteEnemies.Count > 0 && accessor.combatData.objectDescription.ObjectDefinitionReference.tags.Contains("canBeElite"))
		{
			ComponentAccessor player = MainPlayer;
			if(player != null && player.movementController != null)
			{
				float chanceElite = player.movementController.TotalDistanceTravelled / (GameTuningData.Get().eliteEnemyDistanceWeight * missionTotalDistance);
				if(RulesManager.random.Range(0f, 1f) < chanceElite)
				{
					int eliteID = eliteEnemies[eliteEnemies.Count - 1];
					accessor.combatData.SetEliteRarity(eliteID);
					accessor.characterManager.SetEliteRarity(eliteID);
					eliteEnemies.RemoveAt(eliteEnemies.Count - 1);
				}
			}
		}
	}

	#region Chasing Enemy Management
	/// <summary>
	/// Every 0.35 s, when more enemies are tracked than the cap, it counts living enemies that are
	/// off screen and behind the player on x. If that count exceeds the cap, the furthest-behind
	/// one is recycled; at most one per tick.
	/// </summary>
	public void Update()
	{
		if (countdownCappingChasingEnemies <= 0.0f)
		{
			if (MainPlayer != null)
			{
				if (CampaignLevelEnemies != null)
				{
					if (CampaignLevelEnemies.Count > maxChasingOffScreenEnemies)
					{
						int compareENmyCount = 0;
						CombatData killCompareENmy = null;
						for (int i = 0; i < CampaignLevelEnemies.Count; i++)
						{
							if (CampaignLevelEnemies[i].IsAlive)
							{
								if (MainPlayer.go.transform.position.x > CampaignLevelEnemies[i].transform.position.x
								    && SearchManager.Exists
								    && !SearchManager.Instance.IsObjectOnScreen(CampaignLevelEnemies[i].gameObject)
								    )
								{
									compareENmyCount++;
									if (killCompareENmy == null || CampaignLevelEnemies[i].transform.position.x < killCompareENmy.transform.position.x)
									{
										killCompareENmy = CampaignLevelEnemies[i];
									}
								}
							}
						}
						if (compareENmyCount > maxChasingOffScreenEnemies)
						{
							killCompareENmy.DoRecycle();
						}
					}
				}
			}
			countdownCappingChasingEnemies = delaybetweenCappingChasingEnemies;
		}
		else 
			countdownCappingChasingEnemies -= UnityEngine.Time.deltaTime;
	}
	#endregion

	/// <summary>
	/// Uses the level's lighting rig when a LevelManager exists, or else the rig from
	/// CharacterManager.GetOrCreateWargearLightingRig. Enables its ShaderManager and passes each
	/// skinned mesh material, including on inactive children, to it.
	/// </summary>
	public static void RegisterSpawnedObject(GameObject spawned)
	{
		// if there is a lighting rig we should apply this shader
		GameObject Rig = null;
		if(Singleton<LevelManager>.Exists)
		{
			Rig = Singleton<LevelManager>.Instance.LightingRig;
		}
		else
		{
			// in character customization
			Rig = CharacterManager.GetOrCreateWargearLightingRig();
		}

		if(Rig != null)
		{
			ShaderManager ShaderMgr = Rig.GetComponent<ShaderManager>();

			if (ShaderMgr != null)
			{
				// Make sure the shader is active now, otherwise we might miss out on this
				// character visual in the game, and this will not get updated.
				if (!ShaderMgr.enabled)
				{
					ShaderMgr.enabled = true;
				}

				foreach (var smRenderer in spawned.GetComponentsInChildren<SkinnedMeshRenderer>(true))
				{
					// .material returns the renderer's own material instance, so other renderers
					// sharing the source material are not changed.
					Material mat = smRenderer.material;
					ShaderMgr.UpdateExternalMaterial(mat);
				}
			}
		}
	}

	/// <summary>
	/// Only enemy-team characters with a movement controller are tracked for the chasing cap;
	/// List.Add does not reject duplicates.
	/// </summary>
	public void RegisterLevelCharacter(CombatData cd)
	{
		if (cd != null)
		{
			if(cd.IsPlayerTeam == false)
			{
				if(cd.accessor.movementController != null)
				{
					CampaignLevelEnemies.Add(cd);
				}
			}
		}
	}

	/// <summary>
	/// Applies the same filter as registration; List.Remove drops only the first matching entry.
	/// </summary>
	public void UnRegisterLevelCharacter(CombatData cd)
	{
		if (cd != null)
		{
			if (cd.IsPlayerTeam == false)
			{
				if (cd.accessor.movementController != null)
				{
					CampaignLevelEnemies.Remove(cd);
				}
			}
		}
	}
}
