/*
 * Drives how one campaign map node looks for its mission state. The Set* overrides switch between
 * the locked and unlocked child objects, toggle the box collider, and restyle the link sprite that
 * GetCurrentNodeLink picks. Link sprites come from the inspector or, if none are assigned, from
 * siblings named "nodelink" that Start gathers. When there are several links, the one whose name
 * contains the active character's name is used and the rest are hidden. GrowNodeLink tweens that
 * link's fill from 0 to 1 through SetCurrentNodeLinkValue, and star totals are turned into a
 * per-tier count before CampaignNodeStarsContainer shows them.
 */
using System.Collections.Generic;
using UnityEngine;

using carnage.common.services.players;

public class CampaignNodeButton : NodeButton
{
    /// <summary>
    /// Duration that GrowNodeLink passes to iTween for the link fill to go from 0 to 1.
    /// </summary>
    public static readonly float LinkGrowthTime = 1.0f;

    public MedalContainerModule m_medalContainer;

	public UISprite SpriteFor2dNode = null;

	public UISprite[] NodeLink = null;
	public string SubwayLine = "none";
    public bool isMinorNode = false;
    public string sfxNewMissionAvailableRef = "newMissionAvailable";

	/// <summary>
	/// Set by GrowNodeLink and cleared by SetCurrentNodeLinkValue once the tweened value reaches 1,
	/// so IsNodeLinkGrowing stays true for the whole tween.
	/// </summary>
	private bool isGrowingNodeLink = false;

    /// <summary>
    /// True from AnimateUnlocking until UnlockingAnimationFinished is called.
    /// </summary>
    private bool m_isAnimatingUnlocking = false;

    /// <summary>
    /// AppearAsEnabled and AppearAsDisabled keep these two objects in opposite active states, and
    /// GetPosition reads the unlocked one's position.
    /// </summary>
    [SerializeField]
    private GameObject m_unlockedState;

    [SerializeField]
    private GameObject m_lockedState;

    [SerializeField]
    private CampaignNodeStarsContainer m_starsContainer;

    /// <summary>
    /// Set once in Start from the parent's ObjectTag and never cleared afterwards.
    /// </summary>
    private bool m_isOnMainCampaignPath = false;

    /// <summary>
    /// Cached in Awake and enabled only while the node appears enabled, so a locked node takes no
    /// clicks.
    /// </summary>
    private BoxCollider m_buttonBoxCollider;

    //simple methods for accessing our sprites
    private readonly string SubwayLineCompleted = "ui_campaignUI_barcomplete";
    private readonly string NewPathUnlocked = "ui_campaignUI_barprogress";
    private readonly string Pathlocked = "ui_campaignUI_bar";

    /// <summary>
    /// The collider is fetched before base.Awake runs, so it is set before the base setup.
    /// </summary>
    protected virtual void Awake()
    {
        m_buttonBoxCollider = GetComponent<BoxCollider>();

        base.Awake();
    }
    
	protected virtual void Start()
	{
        // When nodeName is unset, the parent GameObject's name is used instead.
        if (string.IsNullOrEmpty(nodeName))
            nodeName = gameObject.transform.parent.gameObject.name;

        ObjectTag objectTag = transform.parent.GetComponent<ObjectTag>();

        if (objectTag != null && objectTag.HasTag(GameConst.ObjectTag.MAIN_CAMPAIGN_PATH))
        {
            m_isOnMainCampaignPath = true;
        }

        // backup path for old settings with no inspector hookup; find "nodelink" child sprites in the
        // direct parent of this object
        if (NodeLink.Length == 0)
        {
            // Collects sibling sprites whose name contains "nodelink" in any letter case, skipping
            // this object and any sibling that has no UISprite; the result replaces NodeLink, so
            // every later lookup uses it.
            List<UISprite> nodeLinks = new List<UISprite>();

            for(int i = 0; i < transform.parent.childCount; i++)
            {
                GameObject child = transform.parent.GetChild(i).gameObject;

                if (child == gameObject)
                    continue;

                if (UnityObjectNameCache.GetName(child).ToLower().Contains("nodelink"))
                {
                    var childSprite = child.GetComponent<UISprite>();

                    if (childSprite != null)
                        nodeLinks.Add(childSprite);
                }
            }

            NodeLink = nodeLinks.ToArray();
        }

		// base.Start runs only after NodeLink has been filled.
		base.Start();
	}

    /// <summary>
    /// Link visibility follows this component's enabled state.
    /// </summary>
    private void OnEnable()
    {
        EnableNodeLink(true);
    }

    private void OnDisable()
    {
        EnableNodeLink(false);
    }
    
    /// <summary>
    /// Hides related objects and shows the locked path sprite, tiled and forced active even when it
    /// was hidden.
    /// </summary>
    public override void SetDisabled(Rules.Mission mission)
    {
		RelatedObjectsSetEnabled(false);

        AppearAsDisabled();

        var currentNodeLink = GetCurrentNodeLink();

        if (currentNodeLink != null)
        {
            currentNodeLink.spriteName = Pathlocked;
            currentNodeLink.type = UIBasicSprite.Type.Tiled;
            currentNodeLink.gameObject.SetActive(true);
        }
	}

    public override void SetMissionsCompleted(List<Rules.Mission> missions, List<Rules.Mission> missionsCompleted)
    {
    }

    /// <summary>
    /// EnableNodeLink runs first so that the matching link is active before its sprite is set to
    /// complete and filled to 1.
    /// </summary>
    public override void SetComplete(Rules.Mission mission)
    {
        AppearAsEnabled();

        // we need to make sure the link below us is active so that it knows its been completed
        EnableNodeLink(true);

        var currentNodeLink = GetCurrentNodeLink();

        if (currentNodeLink != null)
        {
            currentNodeLink.spriteName = SubwayLineCompleted;
            SetCurrentNodeLinkValue(1.0f);
        }
    }

	/// <summary>
	/// Only a link already active in the hierarchy is restyled; every link's fill is reset to 0,
	/// ready for GrowNodeLink.
	/// </summary>
	public override void SetInProgress(Rules.Mission mission)
    {
        AppearAsDisabled();

        var currentNodeLink = GetCurrentNodeLink();

        if (currentNodeLink != null && currentNodeLink.gameObject.activeInHierarchy)
        {
            currentNodeLink.spriteName = NewPathUnlocked;
            currentNodeLink.type = UIBasicSprite.Type.Filled;
            SetNodeLinksToZero();
        }
    }

    public override void SetCollect(Rules.Mission mission)
    {
    }

    /// <summary>
    /// Like SetComplete, but this also forces the Filled type and activates the link directly
    /// instead of calling EnableNodeLink.
    /// </summary>
    public override void SetSelectedComplete(Rules.Mission mission)
    {
        AppearAsEnabled();

        var currentNodeLink = GetCurrentNodeLink();

        if (currentNodeLink != null)
        {
            currentNodeLink.spriteName = SubwayLineCompleted;
            currentNodeLink.type = UIBasicSprite.Type.Filled;
            SetCurrentNodeLinkValue(1.0f);
            currentNodeLink.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unlike SetInProgress, the link's sprite type is left as it was before the progress sprite
    /// and zero fill are applied.
    /// </summary>
    public override void SetSelectedInProgress(Rules.Mission mission)
    {
        AppearAsDisabled();

        var currentNodeLink = GetCurrentNodeLink();

        if (currentNodeLink != null && currentNodeLink.gameObject.activeInHierarchy)
        {
            currentNodeLink.spriteName = NewPathUnlocked;
            SetNodeLinksToZero();
        }
    }

    public override void SetCooldown(Rules.Mission mission)
    {
    }
        
    /// <summary>
    /// Unlike SetComplete, this leaves link visibility alone and restyles the link only if it is
    /// already active.
    /// </summary>
    public void SetEverythingFound(Rules.Mission mission)
    {
        AppearAsEnabled();

        // we need to make sure the link below us is active so that it knows its been completed
        var currentNodeLink = GetCurrentNodeLink();

        if (currentNodeLink != null && currentNodeLink.gameObject.activeInHierarchy)
        {
            currentNodeLink.spriteName = SubwayLineCompleted;
            SetCurrentNodeLinkValue(1.0f);
        }
    }

    /// <summary>
    /// Requires ChapterColor and ChapterIcon components on m_unlockedState, because both are called
    /// without checks.
    /// </summary>
    private void AppearAsEnabled()
    {
        m_lockedState.SetActive(false);
        m_unlockedState.SetActive(true);

        // these states get colored in "locked" or "unlocked" ways, so we want to make sure we
        // actually color them once they become unlocked
        m_unlockedState.GetComponent<ChapterColor>().UpdateColor();
        m_unlockedState.GetComponent<ChapterIcon>().UpdateIcon();

        // mark as clickable
        m_buttonBoxCollider.enabled = true;

        // if we've got a node, make sure the level progress has been updated so we know we've seen
        // new content
        if (null == node)
        {
            return;
        }

        // Marks the level as shown, with levelShown set to 1 by Convert.ToByte(true), so
        // HasLevelBeenShown reports true later.
        LevelProgress levelProgress = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.GetLevelProgressForID(node.id);

        if (null != levelProgress)
        {
            levelProgress.levelShown = System.Convert.ToByte(true);
        }
    }
    
    private void AppearAsDisabled()
    {
        m_lockedState.SetActive(true);
        m_unlockedState.SetActive(false);
        
        // mark as non-clickable
        m_buttonBoxCollider.enabled = false;
    }

	/// <summary>
	/// With one link, that link is returned whatever its name; otherwise the first link whose
	/// cached name contains the active character's name is returned, and null if none matches.
	/// </summary>
	private UISprite GetCurrentNodeLink()
	{
		UISprite targetLink = null;
		if( NodeLink.Length == 1 ) // could have only 1 sprite link due to how were trying to get away from fillable sprites with left and right fill
		{
			targetLink = NodeLink[0];
		}
		else
		{
			for(int i = 0; i < NodeLink.Length; ++i)
			{
				if( UnityObjectNameCache.GetName(NodeLink[i]).Contains(CarnageOnlineManager.Instance.Client.ActiveCharacterName))
				{
					targetLink = NodeLink[i];
					break;
				}
			}
		}

		return targetLink;
    }

    /// <summary>
    /// Uses the unlocked child's position only when both state objects are assigned.
    /// </summary>
    public override Vector3 GetPosition()
    {
        if (m_lockedState != null && m_unlockedState != null)
        {
            return m_unlockedState.transform.position;
        }
        else
        {
            return base.GetPosition();
        }
    }

    /// <summary>
    /// True only if every challenge in the node's first mission has at least 3 stars; a mission
    /// with no challenges counts as complete, and a missing node gives false.
    /// </summary>
    public bool HasCompletedEverything()
    {
        if (node == null)
        {
            return false;
        }

        LevelProgress levelProgress = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.GetLevelProgressForID(node.id);

        bool isComplete = true;
        Rules.Mission mission = node.missionList[0];

        for (int i = 0; i < mission.challengeList.Count; i++)
        {
            if (levelProgress.GetStarsForChallengeIndex(i) < 3)
            {
                isComplete = false;
                break;
            }
        }
        return isComplete;
    }

    public bool HasLevelBeenShown()
    {
        if (node != null)
        {
            LevelProgress levelProgress = CarnageOnlineManager.Instance.Client.PlayerClient.activeCharacter.GetLevelProgressForID(node.id);
            return levelProgress != null && levelProgress.HasLevelBeenShown();
        }
        return false;
    }

	/// <summary>
	/// A single link follows the enabled argument; with several, only links named for the active
	/// character follow it and the others are always turned off.
	/// </summary>
	public void EnableNodeLink(bool enabled)
	{
		for(int i = 0; i < NodeLink.Length; ++i)
		{
			if ( NodeLink.Length == 1 )
			{
				NodeLink[i].gameObject.SetActive( enabled ? true : false );
			}
			else if( NodeLink[i].name.Contains(CarnageOnlineManager.Instance.Client.ActiveCharacterName))
			{
				NodeLink[i].gameObject.SetActive(enabled ? true : false );
			}
			else
			{
				NodeLink[i].gameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Every link, the other characters' links included, is forced to Filled with a fill of 0.
    /// </summary>
    public void SetNodeLinksToZero()
    {
        for(int index = 0; index < NodeLink.Length; ++index)
        {
            NodeLink[index].type = UIBasicSprite.Type.Filled;

            if (NodeLink[index] != null && NodeLink[index].type == UIBasicSprite.Type.Filled)
            {
                NodeLink[index].fillAmount = 0.0f;
            }
        }
    }

	/// <summary>
	/// Picks the link the same way as GetCurrentNodeLink; this is also the onupdate target of the
	/// GrowNodeLink tween, so a value of 1 or more ends the growing state.
	/// </summary>
	public void SetCurrentNodeLinkValue(float val)
	{
		UISprite targetLink = null;
		if( NodeLink.Length == 1 ) // could have only 1 sprite link due to how were trying to get away from fillable sprites with left and right fill
		{
			targetLink = NodeLink[0];
		}
		else
		{
			for(int i = 0; i < NodeLink.Length; ++i)
			{
				if( UnityObjectNameCache.GetName(NodeLink[i]).Contains(CarnageOnlineManager.Instance.Client.ActiveCharacterName))
				{
					targetLink = NodeLink[i];
					break;
				}
			}
		}

        if (targetLink != null)
        {
            targetLink.fillAmount = val;

            if (val >= 1.0f)
            {
                isGrowingNodeLink = false;
            }
        }
    }

	public bool IsNodeLinkGrowing()
	{
		return isGrowingNodeLink;
	}

	/// <summary>
	/// With no links, nothing is tweened and the growing flag stays unchanged.
	/// </summary>
	public void GrowNodeLink()
	{
		if( NodeLink.Length == 0 )
		{
			return;
		}

		// set the start to 0 to the end to 1 in player defined speed
		var hashTable = new System.Collections.Hashtable();
		// iTween.ValueTo interpolates from 0 to 1 over LinkGrowthTime and calls
		// SetCurrentNodeLinkValue by name on this GameObject with each value.
		hashTable.Add("from", 0.0f);
		hashTable.Add("to", 1.0f);
		hashTable.Add("time", LinkGrowthTime);
		hashTable.Add("onupdatetarget", this.gameObject);
		hashTable.Add("onupdate", "SetCurrentNodeLinkValue");
		iTween.ValueTo(this.gameObject, hashTable);

		isGrowingNodeLink = true;
	}

    public bool IsAnimatingStars()
    {
        return m_starsContainer.IsAnimatingStars;
    }

    public void AnimateGiveStars()
    {
      m_starsContainer.AnimateCampaignStars();      
    }

    public void ShowStarsWithoutAnimation()
    {
        m_starsContainer.ShowStarsWithoutAnimation();
    }

    public bool IsAnimatingUnlocking()
    {
        return m_isAnimatingUnlocking;
    }

    public bool IsOnMainCampaignPath()
    {
        return m_isOnMainCampaignPath;
    }

    /// <summary>
    /// Plays the new-mission sound, then the node appears enabled; the unlocking flag stays set
    /// until UnlockingAnimationFinished is called.
    /// </summary>
    public void AnimateUnlocking()
    {
        Rules.SFXTrigger sfx = Rules.RulesManager.Instance().GetByName<Rules.SFXTrigger>(sfxNewMissionAvailableRef, true);
        Singleton<Audio.AudioManager>.Instance.QueueSFX(sfx, null, null, null);

        m_isAnimatingUnlocking = true;
        AppearAsEnabled();
    }

    public void UnlockingAnimationFinished()
    {
        m_isAnimatingUnlocking = false;
        // Invalidates the widget and its children so that NGUI refreshes their display.
        GetComponent<UIWidget>().Invalidate(true);
    }

    /// <summary>
    /// Example: going from 4 to 5 stars, both silver, calls SetCampaignStars(2, 1, silver), so one
    /// new star animates; going from 3 to 4 changes the tier from bronze to silver and passes 1 as
    /// both counts.
    /// </summary>
    public void SetStarsEarned(int starsEarned, int previousStarsEarned)
    {
        Pair<int, CampaignNodeStarsContainer.CampaignStarType> numStarDisplayInfo = ComputeStarCountAndType(starsEarned);
        Pair<int, CampaignNodeStarsContainer.CampaignStarType> prevNumStarDisplayInfo = ComputeStarCountAndType(previousStarsEarned);

        // check if we've changed the type of star we're showing
        if (numStarDisplayInfo.Second != prevNumStarDisplayInfo.Second)
        {
            // if we did, update the star display visuals without animating
            m_starsContainer.SetCampaignStars(numStarDisplayInfo.First, numStarDisplayInfo.First, numStarDisplayInfo.Second);
        }
        else
        {
            // otherwise, set the number of visible stars and the numbers that will animate
            m_starsContainer.SetCampaignStars(numStarDisplayInfo.First, numStarDisplayInfo.First - prevNumStarDisplayInfo.First, numStarDisplayInfo.Second);
        }
    }

    /// <summary>
    /// Tiers are 0 to 3 bronze, 4 to 6 silver and 7 or more gold. A count is reduced modulo 3, with
    /// 0 turned into 3, so 5 gives (2, silver), 6 gives (3, silver) and 9 gives (3, gold).
    /// </summary>
    private Pair<int, CampaignNodeStarsContainer.CampaignStarType> ComputeStarCountAndType(int starsEarned)
    {
        CampaignNodeStarsContainer.CampaignStarType starType = CampaignNodeStarsContainer.CampaignStarType.CampaignStarBronze;
        if (starsEarned > 3 && starsEarned < 7)
        {
            starType = CampaignNodeStarsContainer.CampaignStarType.CampaignStarSilver;
        }
        else if (starsEarned > 6)
        {
            starType = CampaignNodeStarsContainer.CampaignStarType.CampaignStarGold;
        }

        // Zero is kept as zero so that a node with no stars shows none, rather than three.
        if (starsEarned != 0)
        {
            // Map the actual number of stars back to the number of units showing
            starsEarned = starsEarned % 3;
            starsEarned = (starsEarned == 0) ? 3 : starsEarned;
        }

        return new Pair<int, CampaignNodeStarsContainer.CampaignStarType>(){First=starsEarned, Second=starType};
    }
}
