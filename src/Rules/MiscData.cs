using System.Collections.Generic;
using System.Xml.Serialization;
using TalviNia;
using UnityEngine;

namespace Rules
{
    /// <summary>
    /// A boost the player carries into a level (by name: grenade, rage, healthPack...): using it
    /// runs its rules that have no event, and the player may hold as many as the modifierLimiter
    /// modifier says.
    /// </summary>
    public class BoostDescription : NamedResource
    {
        public LocString locName = new LocString();
        public LocString locDescription = new LocString();
        public IconInfo icon = new IconInfo();
        public ModifierType modifierLimiter;
        public EventRules ruleList = new EventRules();

        public List<string> GetRulesLocDescriptions(object target, int level)
        {
            List<string> descriptions = new List<string>();
            if (!string.IsNullOrEmpty(locDescription.id))
                descriptions.Add(RulesManager.instance.callbacks.GetLocalizedStringByLocID(locDescription.id));
            ruleList.GetRulesLocDescriptions(target, level, descriptions);
            return descriptions;
        }
    }

    /// <summary>
    /// Binds a touch control event (its ControlEvents number) to a gameplay action (a
    /// GameplayAction name).
    /// </summary>
    public class InputMapping : NamedResource
    {
        public int controlEvent;
        public string gameplayAction = string.Empty;
        public string requiredInputObject = string.Empty;
    }

    /// <summary>
    /// How the gameplay camera behaves while a status or a stretch of level asks for it, and how
    /// it blends in.
    /// </summary>
    public class CameraPolicy : NamedResource
    {
        public CameraPolicyType policyType;
        public CameraBlendMode blendMode;
        public string sceneCamera = string.Empty;
        public float blendInTime;
        public bool blendEaseInOut;
        public bool useRealTime;
        public float fieldOfView;
        public float targetOffsetX;
        public float targetOffsetY;
        public float targetOffsetZ;
        public FollowCamParams followParams = new FollowCamParams();
        public OrbitCamParams orbitParams = new OrbitCamParams();
        public FixedCamParams fixedParams = new FixedCamParams();
    }

    /// <summary>
    /// The follow camera: where the target sits on screen (percentages), how far and at what pitch
    /// the camera keeps, and how stiffly it catches up.
    /// </summary>
    public class FollowCamParams
    {
        public float percentFromScreenLeftMin;
        public float percentFromScreenLeftMax;
        public float percentFromScreenBottomMin;
        public float percentFromScreenBottomMax;
        public float distanceFromTargetMin;
        public float distanceFromTargetMax;
        public float pitchMin;
        public float pitchMax;
        public float rotationFromTargetFacing;
        public bool ignoreTargetRotation;
        public float rotationMatchAcceleration;
        public float rotationMatchMaxSpeed;
        public bool useZDistance;
        public float springStartTop;
        public float springStartBot;
        public float springStartLeft;
        public float springStartRight;
        public float springStiffnessHoriz;
        public float springStiffnessVert_Top;
        public float springStiffnessVert_Bot;
        public float springStiffnessDepth;
    }

    public class OrbitCamParams
    {
        public bool autoCenter;
        public float heightOffset;
        public float orbitDelay;
        public float orbitDistance;
        public float orbitHeight;
        public float orbitSpeed;
    }

    public class FixedCamParams
    {
        public bool autoCenter;
        public float heightOffset;
        public bool trackTarget;
    }

    /// <summary>
    /// Named records of other kinds the data may hold and no code reads yet.
    /// </summary>
    public class ColouredText : NamedResource
    {
    }

    public class ValidData : NamedResource
    {
    }

    public class CardDef : NamedResource
    {
    }

    public class PlantArtData : NamedResource
    {
    }

    public class Achievement : NamedResource
    {
    }
}

/// <summary>
/// Fires rules events on its object as it travels along the level (a player's spawn data names
/// them): each event once at each of the level's event nodes its object reaches, from the node.
/// As data, an entry is one event.
/// </summary>
public class EventTriggerAgent : MonoBehaviour
{
    public string eventName = string.Empty;

    private List<EventTriggerAgent> triggers = new List<EventTriggerAgent>();
    private int[] searchIndices = new int[0];

    public void SetEventTriggers(List<EventTriggerAgent> triggers)
    {
        this.triggers = new List<EventTriggerAgent>(triggers);
        searchIndices = new int[triggers.Count];
    }

    public void Update()
    {
        if (!Singleton<LevelManager>.Exists)
            return;
        float distance = GetComponent<MovementController>().TotalDistanceTravelled;
        for (int i = 0; i < triggers.Count; i++)
        {
            List<EventNode> reached;
            searchIndices[i] = Singleton<LevelManager>.Instance.EventNodeDistanceCheck(gameObject, triggers[i].eventName, distance, searchIndices[i], out reached);
            foreach (EventNode node in reached)
            {
                node.GetTriggeredEventList(gameObject).Add(triggers[i].eventName);
                GetComponent<RulesHandle>().FireEvent(triggers[i].eventName, node.gameObject, gameObject);
            }
        }
    }
}
