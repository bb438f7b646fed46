/*
 * Tracks a campaign map's nodes and connects rule data to the scene's node buttons and online-user
 * avatars. Initialize must run first: it resolves the campaign by name, builds location and
 * reverse-link lookups, and lists the nodes that hold cooldown missions. NodeButtons then register
 * themselves, and each registration immediately draws that node's links, state sprites and avatar
 * cluster. Later refreshes go through UpdateNode, UpdateAll or the per-call Update of cooldown
 * nodes. Clicks come back through NodeButtonPressed, which picks the node's active mission, stores
 * it in the shared lastSelectedMission and routes it to a CampaignScreenContext callback that
 * depends on the node's state.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using online.common.services;
using Rules;

/// <summary>
/// Reached through Singleton&lt;CampaignManager&gt;.Instance; it is a component, since Initialize
/// adds a RulesHandle to its own gameObject.
/// </summary>
public class CampaignManager : Singleton<CampaignManager>
{
    /// <summary>
    /// Players whose meta may carry a "CampaignLevel" node id; SetupCampaignAvatarData replaces
    /// this list with the caller's list rather than copying it.
    /// </summary>
    public  List<UserInfo> campaignOnlineUsers = new List<UserInfo>();

    /// <summary>
    /// STATE_UNDEFINED and STATE_HIDDEN share the value 0, so a node left undefined by
    /// SetupNodeTextureAndVisibility takes the STATE_HIDDEN branch of its switch and is hidden.
    /// </summary>
    private const int STATE_UNDEFINED = 0;
    private const int STATE_HIDDEN = 0;
    private const int STATE_COMPLETE = 1;
    private const int STATE_DISABLED = 2;
    private const int STATE_AVAILABLE = 3;
    private const int STATE_COLLECT = 4;
    private const int STATE_COOLDOWN = 5;

    /// <summary>
    /// Snapshot of one node selection, built by SelectMission and handed to the campaign callbacks.
    /// </summary>
    public class MissionDesc
    {
        public Rules.Campaign campaign;
        public UnityEngine.GameObject nodeGO;
        public Rules.Node node;
        public Rules.Mission mission;
        public NodeButton nodeButton;
        /// <summary>
        /// Stays -1 until SelectMission fills it in.
        /// </summary>
        public int missionIndex = -1;
        public bool onCooldown;
        public bool onCollect;
        public bool isComplete;
    }

    /// <summary>
    /// To track the CampaignProgress we need to make sure we don't have to account for timezone and server time by our clients
    /// So we take server creation time and local creation time and go from there
    /// </summary>
    public class CampaignProgress
    {
        private uint serverCreationTime;             //This is server time in seconds since 1970 (unix)
        private uint localCreationTime;              //Time.time from the last reset

        public CampaignProgress()
        {
        }

        /// <summary>
        /// Copies every key of addHash into target, overwriting keys that already exist; it does
        /// nothing when addHash is null or equals target.
        /// </summary>
        private void Merge(IDictionary target, IDictionary addHash)
        {
            if (addHash == null || target.Equals(addHash))
                return;
            foreach (object key in addHash.Keys)
                target[key] = addHash[key];
        }

        //returns the number of seconds elapsed on the local clock since this progress report was created
        public uint GetElapsedTime()
        {
            // Time.time is cut to whole seconds before the subtraction, so a fractional second is
            // dropped.
            return (uint)UnityEngine.Time.time - localCreationTime;
        }

        //Uses the seconds elapsed between server time and local time to create a true server time, making timezones irrelevant
        public uint GetServerTime()
        {
            // Example: serverCreationTime 1000, localCreationTime 20 and Time.time 95.7 give an
            // elapsed time of 75 and a server time of 1075.
            return serverCreationTime + GetElapsedTime();
        }

        public string toString
        {
            get { return ToString(); }
        }
    }

    #region Static Methods and Members

    /// <summary>
    /// Static, so the selection is shared by every CampaignManager instance and is read by
    /// SetupNodeTextureAndVisibility to choose the selected sprite variants.
    /// </summary>
    private static MissionDesc lastSelectedMission = new MissionDesc();

    public MissionDesc LastSelectedMission
    {
        get
        {
            return lastSelectedMission;
        }
    }

    #endregion Static Methods and Members

    private UnityEngine.GameObject battlePerMission = null;
    public UnityEngine.GameObject BattlePerMission
    {
        get
        {
            return battlePerMission;
        }
    }

    private Rules.Campaign currentCampaign;

    public Rules.Campaign CurrentCampaign
    {
        get
        {
            return currentCampaign;
        }
    }

    /// <summary>
    /// Player object passed to Initialize; node conditions in IsNodeAvailable are evaluated against
    /// it.
    /// </summary>
    public System.Object conditionTarget;

    private bool isInited = false;

    /// <summary>
    /// Running total of NodesRegisterEventArgs deltas: each NodeButton.Awake sends +1 and each
    /// successful RegisterNodeButton sends -1, so it counts buttons that have woken but not yet
    /// registered.
    /// </summary>
    public int NumOfNotRegisteredNodes { get { return numOfNotRegisteredNodes; } }

    private int numOfNotRegisteredNodes = 0;

    private CampaignScreenContext campaignCallbacks;

    /// <summary>
    /// Set by Initialize and replaced by SetCampaignProgress.
    /// </summary>
    private CampaignProgress _campaignProgress = null;
    public CampaignProgress campaignProgress
    {
        get
        {
            return _campaignProgress;
        }
    }
    
    /// <summary>
    /// Added as a component by Initialize; used to fire the "sceneLoaded" and
    /// "campaignProgressUpdated" events on the campaign's rule list.
    /// </summary>
    private RulesHandle _rulesHandle = null;
    public RulesHandle rulesHandle { get { return _rulesHandle; } }

    private UIPanel m_avatarPanel;
    private UnityEngine.GameObject m_avatarClusterPrefab;
    /// <summary>
    /// One avatar cluster per node id, created on first use; key 0 stands for the starting position
    /// instead of a node.
    /// </summary>
    private Dictionary<int, AvatarClusterModule> m_avatarClustersByNodeID = new Dictionary<int, AvatarClusterModule>();
    private UnityEngine.Vector3 m_startingPosition;

    /// <summary>
    /// Must be called before node buttons register, because SetupNodeButtonAvatars does nothing but
    /// log an error while the prefab or panel is null.
    /// </summary>
    public void SetupCampaignAvatarData(List<UserInfo> campaignUsers, UIPanel AvatarPanel, UnityEngine.GameObject AvatarClusterPrefab, UnityEngine.Vector3 StartingAvatarPosition)
    {
        campaignOnlineUsers = campaignUsers;
        m_avatarPanel = AvatarPanel;
        m_avatarClusterPrefab = AvatarClusterPrefab;
        m_startingPosition = StartingAvatarPosition;
    }

    /// <summary>
    /// Returns the cluster for a node id, instantiating it under the avatar panel on first request
    /// and placing it once at that node's button.
    /// </summary>
    private AvatarClusterModule GetAvatarCluster(int key)
    {
        if (!m_avatarClustersByNodeID.ContainsKey(key))
        {
            UnityEngine.GameObject avatarClusterObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(m_avatarClusterPrefab);
            m_avatarClustersByNodeID.Add(key, avatarClusterObject.GetComponent<AvatarClusterModule>());
            avatarClusterObject.transform.parent = m_avatarPanel.transform;
            avatarClusterObject.transform.localScale = UnityEngine.Vector3.one;

            UnityEngine.Vector3 position = m_startingPosition;
            // Key 0, an unknown node id, or a node whose location has no registered button keep
            // m_startingPosition.
            if (key != 0)
            {
                List<Node> nodes = CurrentCampaign.nodeList;
                Node node = RulesManager.Instance().GetByID<Node>(key, true);
                if (node != null && Singleton<CampaignManager>.Instance.NodeButtonsByLocation.ContainsKey(node.location))
                {
                    position = Singleton<CampaignManager>.Instance.NodeButtonsByLocation[node.location].transform.position;
                }
            }
            m_avatarClustersByNodeID[key].gameObject.transform.position = position;
        }

        return m_avatarClustersByNodeID[key];
    }

    /// <summary>
    /// Same placement rule as GetAvatarCluster, but it creates nothing: when no cluster exists yet
    /// it returns where one would be placed.
    /// </summary>
    public UnityEngine.Vector3 GetAvatarPosition(int key)
    {
        if (!m_avatarClustersByNodeID.ContainsKey(key))
        {
            UnityEngine.Vector3 position = m_startingPosition;
            if (key != 0)
            {
                List<Node> nodes = CurrentCampaign.nodeList;
                Node node = RulesManager.Instance().GetByID<Node>(key, true);
                if (node != null && Singleton<CampaignManager>.Instance.NodeButtonsByLocation.ContainsKey(node.location))
                {
                    position = Singleton<CampaignManager>.Instance.NodeButtonsByLocation[node.location].transform.position;
                }
            }
            return position;
        }

        return m_avatarClustersByNodeID[key].gameObject.transform.position;
    }

    /// <summary>
    /// Only empties the clusters; the cluster objects and their dictionary entries stay for reuse.
    /// </summary>
    public void ResetAvatarClusters()
    {
        foreach (AvatarClusterModule cluster in m_avatarClustersByNodeID.Values)
        {
            cluster.RemoveAllUsers();
        }
    }

    /// <summary>
    /// Groups the online users into clusters by their "CampaignLevel" node id, creating clusters as
    /// needed, then contracts every cluster, including ones filled earlier.
    /// </summary>
    public void SetupOnlineUserAvatars()
    {
        if (campaignOnlineUsers != null && campaignOnlineUsers.Count > 0)
        {
            foreach (UserInfo user in campaignOnlineUsers)
            {
                if (user.meta.ContainsKey("CampaignLevel"))
                {
                    // Convert.ToInt32 throws on a value that is not numeric, which stops the loop
                    // for the remaining users.
                    int levelID = Convert.ToInt32(user.meta["CampaignLevel"]);
                    AvatarClusterModule cluster = GetAvatarCluster(levelID);
                    
                    cluster.AddUser(user);
                }
            }
        }

        foreach (AvatarClusterModule cluster in m_avatarClustersByNodeID.Values)
        {
            cluster.Contract();
        }
    }

    /// <summary>
    /// Fills the cluster of one newly registered button with the users whose "CampaignLevel" equals
    /// that node's id; the cluster is created and contracted even when no user matches.
    /// </summary>
    private void SetupNodeButtonAvatars( NodeButton nodeButton)
    {
        if (m_avatarClusterPrefab != null && m_avatarPanel != null)
        {
            Node node = GetNodeFromGameObject(nodeButton.gameObject);
            if (node == null)
            {
                GARLETORDebug.LogError(string.Format("CampaignManager : node location {0} doesnt exist", nodeButton.nodeName));
                return;
            }

            AvatarClusterModule cluster = GetAvatarCluster(node.id);

            if (campaignOnlineUsers != null && campaignOnlineUsers.Count > 0)
            {
                foreach (UserInfo user in campaignOnlineUsers)
                {
                    if (user.meta.ContainsKey("CampaignLevel"))
                    {
                        int levelID = Convert.ToInt32(user.meta["CampaignLevel"]);
                        if (levelID == node.id)
                        {
                            cluster.AddUser(user);
                        }
                    }
                }
            }

            cluster.Contract();
        }
        else
        {
            GARLETORDebug.LogError(string.Format("CampaignManager : node location {0} is not a node in the current campaign", nodeButton.nodeName));
        }
    }

    /// <summary>
    /// Reverse links: for each node location, the locations whose nextNodeLocations point to it;
    /// built in Initialize.
    /// </summary>
    private Dictionary<string, List<string>> previousLocations = new Dictionary<string, List<string>>();
    /// <summary>
    /// Nodes holding at least one mission with a positive cooldown; each is listed once per
    /// Initialize call, and only these are refreshed by Update.
    /// </summary>
    private List<Rules.Node> cooldownNodes = new List<Rules.Node>();

    private List<NodeButton> nodeButtons = new List<NodeButton>();
    /// <summary>
    /// Keyed by NodeButton.nodeName; it is checked before GameObject.Find in
    /// GetGameObjectFromLocation.
    /// </summary>
    private Dictionary<string, NodeButton> nodeButtonsByLocation = new Dictionary<string, NodeButton>();
    public Dictionary<string, NodeButton> NodeButtonsByLocation
    {
        get
        {
            return nodeButtonsByLocation;
        }
    }

    /// <summary>
    /// Location to rule node, filled in Initialize; GetNodeFromGameObject resolves buttons through
    /// it.
    /// </summary>
    private Dictionary<string, Node> nodesByLocation = new Dictionary<string, Node>();

    /// <summary>
    /// Called from NodeButton.Start; it throws when Initialize has not run, and skips buttons whose
    /// location is not a campaign node or already has a button.
    /// </summary>
    public void RegisterNodeButton(NodeButton nodeButton)
    {
        if (!isInited)
        {
            throw new Exception("CampaignManager must be initialized in the Awake() call of the CampaignScreenContext");
        }

        Node node = GetNodeFromGameObject(nodeButton.gameObject);
        if (node == null)
        {
            GARLETORDebug.LogError(string.Format("CampaignManager : node location {0} doesnt exist", nodeButton.nodeName));
            return;
        }


        // Only the first button for a location is kept; later ones are logged and never added.
        if (nodeButtonsByLocation.ContainsKey(nodeButton.nodeName))
        {
            GARLETORDebug.LogError(string.Format("CampaignManager : node {0} location {1} already has a nodebutton assigned to it", (UnityObjectNameCache.GetName(nodeButton)), nodeButton.nodeName));
            return;
        }

        nodeButtons.Add(nodeButton);
        nodeButtonsByLocation[nodeButton.nodeName] = nodeButton;

        // The -1 balances the +1 sent from this button's Awake; buttons rejected above return
        // earlier and do not send it.
        Singleton<EventBus>.Instance.Send(new NodesRegisterEventArgs(){NewNodeComing = -1});

        // The update comes after the registration because lookups would fail before the node button is registered
        UpdateNode(node);
        // Avatars come last so that the cluster can be placed at the button that was just added to
        // nodeButtonsByLocation.
        SetupNodeButtonAvatars(nodeButton);
    }

    /// <summary>
    /// Sets up state that every later call depends on; the listener for node registration counts is
    /// added only when a campaign is found.
    /// </summary>
    public void Initialize(CampaignScreenContext campaignCallbacks, string campaignName, CampaignProgress campaignProgress, System.Object playerObject)
    {
        conditionTarget = playerObject;

        // Strip off the Scene suffix if the campaign was initialized with a scene name
        int pos = campaignName.IndexOf("Scene");        
        // Cuts at the first "Scene": "ForestScene" becomes "Forest", while a name starting with
        // "Scene" (position 0) is left as it is.
        if (pos > 0)
        {
            campaignName = campaignName.Substring(0, pos);
        }

        _campaignProgress = campaignProgress;

        this.campaignCallbacks = campaignCallbacks;

        // Set before the campaign lookup, so RegisterNodeButton and OldInit pass their check even
        // if the lookup fails.
        isInited = true;

        // Each call adds another RulesHandle component to this gameObject.
        _rulesHandle = this.gameObject.AddComponent(typeof(RulesHandle)) as RulesHandle;

        try
        {
            currentCampaign = RulesManager.Instance().GetByName<Campaign>(campaignName, true);

            if (currentCampaign == null)
            {
                GARLETORDebug.LogError("Unable to find campaign named: " + campaignName);
                GARLETORDebug.LogError("CurrentCampaign is null.");
            }
            else
            {
                // The "sceneLoaded" event fires before the lookup tables below are built.
                _rulesHandle.FireEventOnRuleList("sceneLoaded", currentCampaign.ruleList);
            }
        }
        catch (Exception ex)
        {
            GARLETORDebug.LogError("Exception " + ex.ToString() + " trying to find campaign named: " + campaignName);
            GARLETORDebug.LogError("CurrentCampaign is null. Are you starting in the Campaign scene instead of the game loader scene?");
        }

        // Covers both a null result and an exception from the lookup; neither lookup tables nor
        // the event listener are set up in that case.
        if (currentCampaign == null)
        {
            GARLETORDebug.LogError("Campaign data is missing for campaignName " + campaignName);

            // Early exit if there is no data
            return;
        }

        // build a map of reverse links
        previousLocations.Clear();

        // This first pass creates an empty list for every location so the second pass can add a
        // link to a node that comes later in nodeList.
        foreach (Node node in currentCampaign.nodeList)
        {
            previousLocations[node.location] = new List<string>();
        }
        foreach (Node node in currentCampaign.nodeList)
        {
            nodesByLocation[node.location] = node;

            foreach (Mission mission in node.missionList)
            {
                // The break stops after the first cooldown mission, so a node with several
                // cooldown missions is added once.
                if (mission.cooldown > 0)
                {
                    cooldownNodes.Add(node);
                    break;
                }
            }

            foreach (var nextNode in node.nextNodeLocations)
            {
                // Example: if node A lists B in nextNodeLocations, A is added to
                // previousLocations[B]; a name that matches no node location is only logged.
                if(previousLocations.ContainsKey(nextNode))
                    previousLocations[nextNode].Add(node.location);
                else
                    GARLETORDebug.LogError(nextNode+" does not exist in the list of previous nodes.  Check that it is spelt correctly");
            }
        }

        // Subscribed after the tables are built, so +1 events sent earlier by NodeButton.Awake are
        // not counted.
        Singleton<EventBus>.Instance.AddListener<NodesRegisterEventArgs>(HandleNodeRegisterEvent);
    }

    /// <summary>
    /// Hides the "Battle/Mission" object and sets up links and textures for nodes that have no
    /// NodeButton, passing a null button.
    /// </summary>
    public void OldInit()
    {
        // GameObject.Find with a path finds only active objects, so an already inactive object is
        // not found here.
        battlePerMission = UnityEngine.GameObject.Find("Battle/Mission");
        if (battlePerMission != null)
        {
            NGUITools.SetActive(battlePerMission, false);
        }

        if (!isInited)
        {
            throw new Exception("CampaignManager must be initialized in the Awake() call of the CampaignScreenContext");
        }

        if (currentCampaign == null)
        {
            GARLETORDebug.LogError("Campaign manager currentCampaign == null");
            return;
        }

        foreach (Node node in currentCampaign.nodeList)
        {
            NodeButton nodeButton = null;
            UnityEngine.GameObject go = GetGameObjectFromNode(node, out nodeButton);

            if (go != null)
            {
                // The button is read again from the object itself, so one found only on a child by
                // GetGameObjectFromNode is replaced with null and the node is set up as a plain
                // object.
                nodeButton = go.GetComponent<NodeButton>();
            }

            // Both helpers return at once for a null object, so a missing node only gets the error
            // below.
            if (nodeButton == null)
            {
                //Create a visual link between nodes if there is one, should only pick up non NodeButton objects
                CreateVisualLinkBetweenNode(node, go, null);
                SetupNodeTextureAndVisibility(node, go, null);
            }

            if (go == null)
            {
                GARLETORDebug.LogError("Unable to find Node [" + node.location + "] on the current campaign, check the name in Unity and the xml file");
            }
        }
    }

    /// <summary>
    /// Redraws a node only when it has a NodeButton, either registered or found under an object
    /// named after its location.
    /// </summary>
    public void UpdateNode(Node node, bool warn = true)
    {
        NodeButton nodeButton = null;
        UnityEngine.GameObject go = GetGameObjectFromNode(node, out nodeButton);

        if (nodeButton != null)
        {
            CreateVisualLinkBetweenNode(node, go, nodeButton);
            SetupNodeTextureAndVisibility(node, go, nodeButton);
        }
    }

    /// <summary>
    /// Refreshes only the cooldown nodes, so the states of other nodes change only through
    /// UpdateAll or UpdateNode.
    /// </summary>
    public void Update()
    {
        foreach (var node in cooldownNodes)
        {
            UpdateNode(node,false);
        }
    }

    /// <summary>
    /// Needs a campaign loaded by Initialize, since currentCampaign is read without a null check.
    /// </summary>
    public void UpdateAll()
    {
        foreach (Node node in currentCampaign.nodeList)
        {
            UpdateNode(node);
        }
    }

    /// <summary>
    /// Nodes are redrawn against the new progress before "campaignProgressUpdated" fires, so rules
    /// reacting to the event see the updated map.
    /// </summary>
    public void SetCampaignProgress(CampaignProgress campaignProgress)
    {
        this._campaignProgress = campaignProgress;
        UpdateAll();

        if (CurrentCampaign != null)
        {
            _rulesHandle.FireEventOnRuleList("campaignProgressUpdated", CurrentCampaign.ruleList);
        }
    }

    /// <summary>
    /// Without completion conditions the result comes from mission completion: any one mission when
    /// anyMissionCompletes is set, otherwise all missions, so a node with no missions counts as
    /// complete; with conditions, only their evaluation counts.
    /// </summary>
    public bool IsNodeComplete(Node node)
    {
        bool hasCompletionConditions = (node.completionConditions.conditions.Count > 0 || node.completionConditions.conditionLists.Count > 0);
        if (!hasCompletionConditions)
        {
            if (node.anyMissionCompletes)
            {
                foreach (Rules.Mission mission in node.missionList)
                {
                    if (RulesManager.Instance().callbacks.IsMissionComplete(null, mission.name))
                    {
                        return true;
                    }
                }

                return false;
            }

            foreach (Rules.Mission mission in node.missionList)
            {
                if (!RulesManager.Instance().callbacks.IsMissionComplete(null, mission.name))
                {
                    return false;
                }
            }
        }
        else
        {
            if (!node.completionConditions.Evaluate("CampaignManager.IsNodeComplete", node, node))
            {
                return false;
            }
        }
        return true;
    }

    public CampaignProgress GetCampaignProgress()
    {
        return this._campaignProgress;
    }

    /// <summary>
    /// Always returns the first mission and reports zero completed missions with an empty list;
    /// missionList must hold at least one mission, since index 0 is read.
    /// </summary>
    public Rules.Mission GetActiveMission(Node node, out int completedMissionCount, out List<Rules.Mission> completedMissions)
    {
        Rules.Mission activeMission = node.missionList[0];
        completedMissions = new List<Mission>();
        completedMissionCount = 0;
        return activeMission;
    }

    /// <summary>
    /// Builds a fresh lastSelectedMission for the node and routes it to the collect, normal or
    /// locked callback.
    /// </summary>
    public void SelectMission(Node node)
    {
        int missionIndex = 0;
        List<Rules.Mission> completedMissions;
        Rules.Mission activeMission = GetActiveMission(node, out missionIndex, out completedMissions);

        if (activeMission != null)
        {
            lastSelectedMission = new MissionDesc();
            lastSelectedMission.campaign = currentCampaign;
            lastSelectedMission.node = node;
            lastSelectedMission.nodeGO = GetGameObjectFromNode(node, out lastSelectedMission.nodeButton);
            lastSelectedMission.mission = activeMission;
            lastSelectedMission.missionIndex = missionIndex;

            // A freshly built MissionDesc has onCollect false, so the branch is decided by
            // IsNodeAvailable below.
            if (lastSelectedMission.onCollect)
            {
                campaignCallbacks.SelectCollectMission(lastSelectedMission);
            }
            else
            {
                bool nodeAvailable = IsNodeAvailable(node);
                if (nodeAvailable)
                {
                    campaignCallbacks.SelectMission(lastSelectedMission);
                }
                else
                {
                    campaignCallbacks.SelectLockedMission(lastSelectedMission);
                }
            }
        }
    }


    /// <summary>
    /// Asks the callbacks to draw a link for the node once for each predecessor location whose
    /// object exists in the scene.
    /// </summary>
    private void CreateVisualLinkBetweenNode(Node node, UnityEngine.GameObject nodeObject, NodeButton nodeButton)
    {
        if (nodeObject == null)
        {
            return;
        }
        // The indexer throws KeyNotFoundException when the node's location was not indexed by
        // Initialize.
        var previous = previousLocations[node.location];

        if (previous == null)
        {
            return;
        }

        foreach (var prevLocation in previous)
        {
            NodeButton prevNodeButton = null;
            UnityEngine.GameObject prevNodeObject = GetGameObjectFromLocation(prevLocation, out prevNodeButton);
            if (prevNodeObject != null)
            {
                // When the predecessor has a button, the link is drawn only if this node also has
                // one; otherwise nothing is drawn for that predecessor.
                if (prevNodeButton != null)
                {
                    //First try the button in the node hierarchy
                    if (nodeButton != null)
                    {
                        campaignCallbacks.SetVisualLink(nodeButton.gameObject, node);
                    }
                }
                else
                {
                    //Otherwise, try the sprite
                    UISprite nodeSprite = nodeObject.transform.GetComponentInChildren<UISprite> ();
                    UISprite linkedSprite =prevNodeObject.transform.GetComponentInChildren<UISprite> ();
                    // For plain objects both ends need a UISprite somewhere in their hierarchy,
                    // and the link is attached to this node's object.
                    if (linkedSprite != null && nodeSprite != null)
                    {
                        campaignCallbacks.SetVisualLink(nodeObject, node);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works out the node's display state and applies it to its button, unless the callback reports
    /// that it handled the node itself.
    /// </summary>
    private void SetupNodeTextureAndVisibility(Node node, UnityEngine.GameObject nodeObject, NodeButton nodeButton)
    {
        if (nodeObject == null)
        {
            return;
        }

        //If some custom setup has taken care of this node visually then let it be
        bool customSetupFinialized = campaignCallbacks.SetupNodeVisually(node, nodeObject, nodeButton);

        // Example: available and incomplete gives STATE_AVAILABLE, available and complete gives
        // STATE_COMPLETE, unavailable and shown gives STATE_DISABLED, and unavailable with
        // hideWhenUnavailable keeps 0, which is hidden.
        if (customSetupFinialized == false)
        {
            int newState = STATE_UNDEFINED;
            bool nodeAvailable = IsNodeAvailable(node);
            if (nodeAvailable)
            {
                // The node is available, but are there more missions to play or is this node complete?
                bool isNodeComplete = IsNodeComplete(node);
                if (isNodeComplete == false)
                {
                    newState = STATE_AVAILABLE;
                }
                else
                {
                    newState = STATE_COMPLETE;
                }
            }
            else
            {
                if (!node.hideWhenUnavailable)
                { 
                    // The node is not available, but the design asked us to show it on the campaign map as disabled
                    newState = STATE_DISABLED;
                }
                //If they wish for the node to be hidden, it is taken care of later in SetHidden()
            }

            string description = string.Empty;
            int missionTotalCount = node.missionList.Count;
            int missionCompleteCount = 0;

            List<Rules.Mission> completedMissions;
            Rules.Mission activeMission = GetActiveMission(node, out missionCompleteCount, out completedMissions);

            if (activeMission != null)
            {
                // If there is more then one mission show the fraction of how many missions are in this node
                if (node.missionList.Count > 1)
                {
                    // With three missions this gives "0/3", since GetActiveMission reports zero
                    // completed missions.
                    description = missionCompleteCount.ToString() + "/" + missionTotalCount.ToString();
                }

                // node.state is written even when there is no button, so the rule data keeps the
                // state either way.
                node.state = newState;
                if (nodeButton != null)
                {
                    nodeButton.SetMissionsCompleted(node.missionList, completedMissions);
                    switch (newState)
                    {
                        case STATE_HIDDEN:
                            {
                                nodeButton.SetHidden(activeMission);
                            }
                            break;
                        case STATE_AVAILABLE:
                            {
                                // Reference comparison: the selected sprites appear only on the
                                // node whose first mission was the last one selected.
                                if (lastSelectedMission.mission == activeMission)
                                {
                                    nodeButton.SetSelectedInProgress(activeMission);
                                }
                                else
                                {
                                    nodeButton.SetInProgress(activeMission);
                                }
                            }
                            break;
                        case STATE_COMPLETE:
                            {
                                if (lastSelectedMission.mission == activeMission)
                                {
                                    //We want to port over the selection to the new objects
                                    nodeButton.SetSelectedComplete(activeMission);
                                }
                                else
                                {
                                    nodeButton.SetComplete(activeMission);
                                }
                            }
                            break;
                        case STATE_COLLECT:
                            {
                                nodeButton.SetCollect(activeMission);
                            }
                            break;
                        case STATE_DISABLED:
                            {
                                nodeButton.SetDisabled(activeMission);
                            }
                            break;
                        case STATE_COOLDOWN:
                            {
                                nodeButton.SetCooldown(activeMission);
                            }
                            break;
                    }
                    nodeButton.SetDescription(description);
                }
            }
        }
    }

    /// <summary>
    /// A node is available when its own conditions pass, or the debug unlock is on, and at least
    /// one of its missions passes its conditions; a node with no missions is never available.
    /// </summary>
    public bool IsNodeAvailable(Node node)
    {
        // The debug unlock skips only the node conditions; the mission conditions below still
        // apply.
        bool avaliable = Singleton<GameManager>.Instance.m_debug.debugUnlockCampaign;
        if (!avaliable)
        {
            avaliable = node.conditions.Evaluate("CampaignManager.IsNodeAvailable", conditionTarget, conditionTarget);
        }
        if (avaliable)
        {
            avaliable = false;                      //Not avaliable till we figure out whether there is a new mission
            foreach (Rules.Mission mission in node.missionList)
            {
                // Mission conditions are evaluated against the mission itself, whereas node
                // conditions use conditionTarget.
                bool missionAvailable = mission.conditions.Evaluate("CampaignManager.IsNodeAvailable", mission, mission);
                if (!missionAvailable)
                {
                    continue;
                }
                avaliable = true;   //If any mission in the list is @ a state to play, make the node available
                break;
            }
        }
        return avaliable;
    }

    /// <summary>
    /// The location comes from the NodeButton's nodeName when there is one, else from the object's
    /// name; it returns null for a location that is not indexed.
    /// </summary>
    public Node GetNodeFromGameObject(UnityEngine.GameObject go)
    {
        string nodeLocation = string.Empty;
        
        NodeButton nodeComponent = go.GetComponent<NodeButton>();

        if (nodeComponent != null)
        {
            nodeLocation = nodeComponent.nodeName;
        }
        else
        {
            nodeLocation = UnityObjectNameCache.GetName(go);
        }
        
        Node node = null;
        nodesByLocation.TryGetValue(nodeLocation, out node);
        return node;
    }

    /// <summary>
    /// Looks for a gameobject refered to by the node location.  First it looks for a registered variable on the appropriate NodeButton,
    /// Then it attempts to find the gameobject by name, if it finds it then it will search for the nodebutton on that gameobject
    /// </summary>
    public UnityEngine.GameObject GetGameObjectFromNode(Node node, out NodeButton nodeButton)
    {
        return GetGameObjectFromLocation(node.location, out nodeButton);
    }

    /// <summary>
    /// A registered button wins; otherwise the location is treated as a scene object name, and the
    /// button is searched on that object and its children.
    /// </summary>
    public UnityEngine.GameObject GetGameObjectFromLocation(string nodeLocation, out NodeButton nodeButton)
    {
        nodeButton = null;

        if (nodeButtonsByLocation.TryGetValue(nodeLocation, out nodeButton))
        {
            return nodeButton.gameObject;
        }

        // GameObject.Find returns only active objects, so a hidden node that is not registered
        // gives null.
        UnityEngine.GameObject go = UnityEngine.GameObject.Find(nodeLocation);
        if (go != null)
        {
            nodeButton = go.GetComponentInChildren<NodeButton>();
        }

        return go;
    }

    /// <summary>
    /// Linear search over every node by mission reference; null when no node holds the mission.
    /// </summary>
    public Node GetNodeFromMission(Mission mission)
    {
        foreach (Node node in currentCampaign.nodeList)
        {
            foreach (Mission missionOnTheNode in node.missionList)
            {
                if (missionOnTheNode == mission)
                {
                    return node;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Entry point for NodeButton.OnClick; clicks on objects that do not map to a node are only
    /// logged.
    /// </summary>
    public void NodeButtonPressed(UnityEngine.GameObject go)
    {
        Node node = GetNodeFromGameObject(go);

        if (node != null)
        {
            SelectMission(node);
        }
        else
        {
            GARLETORDebug.LogError("CampaignManager: Unable to find node [" + UnityObjectNameCache.GetName(go) + "] in the list of nodes");
        }
    }
    
    /// <summary>
    /// Formats the span between two unsigned second counts as two units; endTime must not be
    /// earlier than startTime, since the uint subtraction would wrap around.
    /// </summary>
    public static string GetTimeBetween(uint startTime, uint endTime)
    {
        //Calculate how far the server is above the starting time in seconds
        uint diff = endTime - startTime;

        //Build the user readable time string
        uint dayCount = 0;
        // Defaults are the seconds-only format: a span shorter than SECONDS_PER_MINUTE prints as
        // "0m" followed by the two-digit seconds and "s".
        string dayString = "m";
        string hourString = "s";
        uint minuteSeconds;

        //We need to count the dates first
        if (diff >= ActorConstants.SECONDS_PER_DAY)
        {
            // Example: two SECONDS_PER_DAY plus three SECONDS_PER_HOUR gives dayCount 2 and
            // minuteSeconds 3, formatted as "2d 03h"; minutes and seconds are dropped.
            dayCount = diff / ActorConstants.SECONDS_PER_DAY; //How many days have passed
            dayString = "d"; //We are going to display days
            minuteSeconds = (diff - (dayCount * ActorConstants.SECONDS_PER_DAY)) / ActorConstants.SECONDS_PER_HOUR;
            hourString = "h"; //We are going to display hours
        }
        else if (diff >= ActorConstants.SECONDS_PER_HOUR)
        {
            //If there is more then 1 hour worth of seconds show up to hours
            dayCount = diff / ActorConstants.SECONDS_PER_HOUR; //How many hours have passed
            // In this branch dayCount holds hours and minuteSeconds holds minutes, so the output
            // reads like "4h 05m".
            dayString = "h";
            minuteSeconds = (diff - dayCount * ActorConstants.SECONDS_PER_HOUR) / ActorConstants.SECONDS_PER_MINUTE;
            hourString = "m";
        }
        else if (diff >= ActorConstants.SECONDS_PER_MINUTE)
        {
            // Here the pair is minutes and seconds, for example "5m 07s"; hourString keeps its
            // default "s".
            dayString = "m";
            dayCount = diff / ActorConstants.SECONDS_PER_MINUTE;
            minuteSeconds = diff - dayCount * ActorConstants.SECONDS_PER_MINUTE;
        }
        else //Show any less then 59 seconds we should only be down to seconds here since we start at the server time which has seconds on it
        {
            minuteSeconds = diff;
            dayCount = 0;
        }

        // D2 pads only the second number to two digits, while the first is printed as it is.
        return String.Format("{0}{1} {2:D2}{3}", dayCount, dayString, minuteSeconds, hourString);
    }

    /// <summary>
    /// Activates inactive buttons and turns off the link on active ones whose exact type is
    /// CampaignNodeButton; subclasses of it fail the GetType check.
    /// </summary>
    public void EnableAllNodesDisableLinks()
    {
        // for testing a cycling demo at the end of an update
        foreach (KeyValuePair<string, NodeButton> kvp in nodeButtonsByLocation)
        {
            if (!kvp.Value.gameObject.activeSelf)
            {
                kvp.Value.gameObject.SetActive(true);
            }
            else
            {
                NodeButton nb = kvp.Value;
                if (nb.GetType() == typeof(CampaignNodeButton))
                {
                    CampaignNodeButton cnb = nb as CampaignNodeButton;
                    cnb.EnableNodeLink(false);
                }
            }
        }

        campaignCallbacks.ClearCurrentCharactorLastMission();
    }

    public void UpdateCampaignMap()
    {
        campaignCallbacks.CampaignStartFading();
    }

    /// <summary>
    /// Receives the +1 from NodeButton.Awake and the -1 from RegisterNodeButton.
    /// </summary>
    private void HandleNodeRegisterEvent(object sender, NodesRegisterEventArgs args)
    {
        numOfNotRegisteredNodes += args.NewNodeComing;
    }

    /// <summary>
    /// Keys are collected first because removing from a Dictionary while it is enumerated throws
    /// InvalidOperationException.
    /// </summary>
    public void ClearCampaignNodeButtons()
    {
        List<string> removeList = new List<string>();
        foreach (var nodeDesc in nodeButtonsByLocation.Keys)
        {
            if (nodeDesc.StartsWith("Node"))
            {
                removeList.Add(nodeDesc);
            }
        }
        // Only keys beginning with "Node" are removed; the nodeButtons list is left as it is.
        foreach (var nodeName in removeList)
        {
            nodeButtonsByLocation.Remove(nodeName);
        }

    }
}
