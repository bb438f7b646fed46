/*
 * Shows one campaign map node as a clickable button made of state sprites. Awake sends +1 on the
 * EventBus node counter, and Start fills missing sprite slots with fallbacks and registers with
 * CampaignManager, which sends the matching -1. CampaignManager then drives the look through the
 * SetX overrides, which all pass through SetupButtonForEnable; it keeps activeSprite and
 * isSelected so that repeated calls with the same state do not toggle children again. OnClick
 * passes the press back to CampaignManager.NodeButtonPressed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Rules;

/// <summary>
/// Node button.
/// </summary>
public class NodeButton : INodeButton
{
    /// <summary>
    /// Child objects, one for each state; Start makes cooldownSprite fall back to disabledSprite
    /// and completeSprite to inprogressSprite when they are unassigned.
    /// </summary>
    public Transform disabledSprite;
    public Transform inprogressSprite;
    public Transform completeSprite;
    public Transform selectedCompleteSprite;
    public Transform selectedInProgressSprite;
    public Transform collectSprite;
    public Transform cooldownSprite;
    public UILabel descriptionText;

    /// <summary>
    /// Selected variants have no values of their own; they are chosen by combining completeSprite
    /// or inprogressSprite with isSelected.
    /// </summary>
    public enum BaseSprite
    {
        undefined=0,
        disabledSprite = 1,
        inprogressSprite,
        completeSprite,
        collectSprite,
        cooldownSprite
    }
    
    /// <summary>
    /// Last state applied by SetupButtonForEnable; it starts as undefined, so the first call always
    /// sets the sprites.
    /// </summary>
    public NodeButton.BaseSprite activeSprite = BaseSprite.undefined;
    public bool isSelected = false;


    /// <summary>
    /// Objects shown and hidden together with the button; null entries are logged each time they
    /// are toggled.
    /// </summary>
    public List<UnityEngine.GameObject> relatedGameObjects = new List<UnityEngine.GameObject>();

    /// <summary>
    /// Looked up by nodeName through RulesManager on every access, not cached.
    /// </summary>
    public Node node
    {
        get
        {
            return RulesManager.Instance().GetByName<Node>(this.nodeName, false);
        }
    }

    protected virtual void Awake()
    {
        Singleton<EventBus>.Instance.Send(new NodesRegisterEventArgs(){NewNodeComing = 1});
    }

    /// <summary>
    /// Runs after Awake, so this button's +1 is sent before its -1; CampaignManager must already be
    /// initialized or RegisterNodeButton throws.
    /// </summary>
    protected virtual void Start()
    {
        if (cooldownSprite == null)
            cooldownSprite = disabledSprite;
        if(completeSprite == null)
            completeSprite = inprogressSprite;
        CampaignManager campaignManager = Singleton<CampaignManager>.Instance;
        if (campaignManager == null)
        {
            throw new System.Exception("CampaignManager.Instance == null");
        }
        campaignManager.RegisterNodeButton(this);
     
    }

    public void OnClick()
    {
        Singleton<CampaignManager>.Instance.NodeButtonPressed(gameObject);
    }

    /// <summary>
    /// disabledSprite must be assigned, because it is used here without a null check.
    /// </summary>
    public Transform GetTransform()
    {
        return disabledSprite.transform;
    }

    /// <summary>
    /// Returns Vector3.zero when disabledSprite is unassigned.
    /// </summary>
    public override Vector3 GetPosition()
    {
        if(disabledSprite !=null)
            return disabledSprite.transform.position;
        else
            return Vector3.zero;
    }


    /// <summary>
    ///This function will setup the button to the appropriate image, visibility, and enabled state.
    ///All setting of things is factored into this function so that we have as minimal a set of image
    ///and state transitions as possible.
    /// </summary>
    /// <returns>The button for enable.</returns>
    /// <param name="baseSprite">Active sprite.</param>
    /// <param name="isSelected">If set to <c>true</c> is selected.</param>
    /// <param name="showDescription">If set to <c>true</c> show description.</param>
    private UIButton SetupButtonForEnable(BaseSprite baseSprite, bool isSelected, bool showDescription)
    {
        // The button, its UIButton and the related objects are enabled on every call, even when
        // the state below is unchanged.
        NGUITools.SetActive(this.gameObject, true);
        UIButton buttonComponent = this.gameObject.GetComponent<UIButton>();

        if (buttonComponent != null)
        {
            buttonComponent.isEnabled = true; //disabled button component will not trigger callbacks
        }

        //Always convey the given visibility information to all related objects
        RelatedObjectsSetEnabled(true);

        // The check comes after activation, so a call with undefined leaves the button shown
        // before it throws.
        if (baseSprite == BaseSprite.undefined)
        {
            throw new System.Exception("SetupButtonForEnable, transition to undefined is illegal");
        }

        //Change what elements are on/off only if we need to
        if (activeSprite != baseSprite || this.isSelected != isSelected)
        {
            //What objects do we need to be visible
            common.x.XHashSet<Transform> foundObjects = new common.x.XHashSet<Transform>();

            // Start may have made two slots the same Transform; since membership is checked per
            // element, an aliased sprite receives the same on or off value both times.
            List<Transform> allObjects = new List<Transform>()
                                        {
                                            disabledSprite, completeSprite, selectedCompleteSprite, collectSprite, cooldownSprite, inprogressSprite, selectedInProgressSprite,
                                        };

            // Cached before the sprites are toggled, so the next call with the same arguments
            // skips this block.
            activeSprite = baseSprite;
            this.isSelected = isSelected;

            //Set the active image based on the current state passed in
            if (baseSprite == BaseSprite.disabledSprite)
            {
                foundObjects.Add(disabledSprite);
            }
            if (baseSprite == BaseSprite.completeSprite)
            {
                foundObjects.Add(completeSprite);
            }
            // A selected complete state shows completeSprite and selectedCompleteSprite together;
            // when the selected sprite is missing, only the base sprite is shown.
            if (baseSprite == BaseSprite.completeSprite && isSelected && selectedCompleteSprite != null)
            {
                foundObjects.Add(selectedCompleteSprite);
            }
            if (baseSprite == BaseSprite.collectSprite)
            {
                foundObjects.Add(collectSprite);
            }
            if (baseSprite == BaseSprite.cooldownSprite)
            {
                foundObjects.Add(cooldownSprite);
            }
            if (baseSprite == BaseSprite.inprogressSprite)
            {
                foundObjects.Add(inprogressSprite);
            }
            if (baseSprite == BaseSprite.inprogressSprite && isSelected && selectedInProgressSprite != null)
            {
                foundObjects.Add(selectedInProgressSprite);
            }

            foreach (Transform element in allObjects)
            {
                if (foundObjects.Contains(element))
                {
                    SetEnabled(element, true);
                }
                else
                {
                    SetEnabled(element, false);
                }
            }

            //Whether or not the text description of the state is visible
            if (descriptionText != null)
            {
                // The label's visibility is updated only when the state changes, together with the
                // sprites.
                SetEnabled(descriptionText, showDescription);
            }
        }

        return buttonComponent;
    }


    /// <summary>
    /// The button is re-enabled by SetupButtonForEnable first and then locked when the mission
    /// cannot be repeated; a null mission leaves it clickable.
    /// </summary>
    public override void SetComplete(Rules.Mission mission)
    {
        UIButton buttonComponent = SetupButtonForEnable(BaseSprite.completeSprite, false, false);

        if (buttonComponent != null && mission != null && mission.repeatable == false)
        {
            buttonComponent.isEnabled = false;
        }
    }

    public override void SetInProgress(Rules.Mission mission)
    {        
            SetupButtonForEnable(BaseSprite.inprogressSprite, false, true);
    }

    public override void SetCollect(Rules.Mission mission)
    {
	    SetupButtonForEnable( BaseSprite.collectSprite, false, false);
    }

    public override void SetSelectedComplete(Rules.Mission mission)
    {
        UIButton buttonComponent = SetupButtonForEnable(BaseSprite.completeSprite, true, false);

        if (buttonComponent != null && mission != null && mission.repeatable == false  )
        {
            buttonComponent.isEnabled = false;
        }
    }

    public override void SetSelectedInProgress(Rules.Mission mission)
    {
        SetupButtonForEnable(BaseSprite.inprogressSprite, true, true);
    }

    /// <summary>
    /// Always blocks clicks after setup has re-enabled the button.
    /// </summary>
    public override void SetDisabled(Rules.Mission mission)
    {
        UIButton buttonComponent = SetupButtonForEnable(BaseSprite.disabledSprite, false, false);
        if (buttonComponent != null)
        {
            buttonComponent.isEnabled = false;
        }
    }

    /// <summary>
    /// Reads mission.enableClickOnCooldown whenever a UIButton exists, so the mission must not be
    /// null then.
    /// </summary>
    public override void SetCooldown(Rules.Mission mission)
    {
        UIButton buttonComponent = SetupButtonForEnable(BaseSprite.cooldownSprite, false, true);
        if (buttonComponent != null)
        {
            if (mission.enableClickOnCooldown)
                buttonComponent.isEnabled = true;
            else
                buttonComponent.isEnabled = false;
        }
    }

    /// <summary>
    /// Toggles the whole child object; a missing element is logged only when it would have to be
    /// shown.
    /// </summary>
    private void SetEnabled(UnityEngine.Transform element, bool enabled)
    {
        if (element != null)
        {
            element.gameObject.SetActive(enabled);
        }
        else
        {
            // No need to log an error if we try and disable something that didnt exist, its soon covered by a replacement
            if (enabled)
            {
                GARLETORDebug.LogError("SetEnabled trying to enable on null element for Nodebutton " + UnityObjectNameCache.GetName(this.gameObject));
            }
        }
    }

    /// <summary>
    /// Overload for components such as the description UILabel: it toggles the component's enabled
    /// flag rather than its object.
    /// </summary>
    private void SetEnabled(UnityEngine.MonoBehaviour element, bool enabled)
    {
        if (element != null)
        {
            element.enabled = enabled;
        }
        else
        {
            // No need to log an error if we try and disable something that didnt exist, its soon covered by a replacement
            if (enabled)
            {
                GARLETORDebug.LogError("SetEnabled trying to enable on null element for Nodebutton " + UnityObjectNameCache.GetName(this.gameObject));
            }
        }
    }


    /// <summary>
    /// activeSprite is kept; the sprite children keep their own active flags under the inactive
    /// parent, so showing the button again in the same state needs no sprite toggling.
    /// </summary>
    public override void SetHidden(Rules.Mission mission)
    {
        NGUITools.SetActive(this.gameObject, false);

        RelatedObjectsSetEnabled(false);
    }

    public override void SetDescription(string desc)
    {
        if (descriptionText != null)
        {
            descriptionText.text = desc;
        }
    }
    protected void RelatedObjectsSetEnabled(bool isEnabled)
    {
        foreach (UnityEngine.GameObject go in relatedGameObjects)
        {
            if (go != null)
            {
                NGUITools.SetActive(go, isEnabled);
            }
            else
            {
                GARLETORDebug.LogError("RelatedObjectsSetEnabled called on null element for Nodebutton " + UnityObjectNameCache.GetName(this.gameObject));
            }
        }
    }

    /// <summary>
    /// Does nothing in this class; CampaignManager calls it before every state change so that
    /// derived buttons can show per-mission completion.
    /// </summary>
    public virtual void SetMissionsCompleted(List<Mission> missions, List<Mission> missionsCompleted)
    {
    }
}
