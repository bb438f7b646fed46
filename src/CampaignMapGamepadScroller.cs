using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Moves the map content under a fixed crosshair with the right stick while the map has focus; all
/// motion is a fixed step per frame, not scaled by frame time.
/// </summary>
public class CampaignMapGamepadScroller : MonoBehaviour
{
    /// <summary>
    /// World units the map moves per frame at full stick deflection; also the per-frame step when
    /// snapping or returning from overscroll.
    /// </summary>
    private float m_mapMotionScale = 0.04f;
    private float m_snapDistance = 0.5f;
    private float m_distanceEpsilon = 0.01f;
    public GameObject m_crossHair;
    public TweenAlpha m_crossHairAlpha;

    private List<GameObject> m_currentMapNodes;
    private GameObject m_targetObjectToSnap;
    private const float m_timeToIgnoreInput = 0.2f;
    private float m_timeIgnoringInput;
    private bool m_mapInFocus;
    private Vector3 m_snappingDirectionVector;
    /// <summary>
    /// FocusChanged sets the state here; Update reads it, moves the map for the input, snapping
    /// and overscroll states, and switches between the input and overscroll states.
    /// </summary>
    private CampaignMapScrollerState m_campaignMapScrollerState;

    enum CampaignMapScrollerState
    {
        CampaignMapNoScrollAction,                      // no scrolling should occur on the map
        CampaignMapReceivingControllerInput,            // receiving input from the user
        CampaignMapSnappingToNode,                      // snapping to the node
        CampaignMapIgnoringInputForTime,                // counting down the number of seconds to ignore input from the user for
        CampaignMapReturningFromOverscroll              // the player overscrolled past the map border, time to go back
    };

    /// <summary>
    /// Read through the floor manager on every access, so a map change is picked up without
    /// caching.
    /// </summary>
    private CampaignMap m_currentMap
    {
        get{ return CampaignFloorManager.Instance.CurrentMap; }
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    private void Awake()
    {
        m_campaignMapScrollerState = CampaignMapScrollerState.CampaignMapNoScrollAction;
        // Paired with the removal in OnDestroy; without it the bus would keep a listener on a
        // destroyed component.
        Singleton<EventBus>.Instance.AddListener<OnCampaignMapChange>(OnCampaignMapChanged);
    }

    /// <summary>
    /// OnDestroy is called when the MonoBehaviour will be destroyed.
    /// </summary>
    private void OnDestroy()
    {
        Singleton<EventBus>.Instance.RemoveListener<OnCampaignMapChange>(OnCampaignMapChanged);
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
        // If we arent connected to a gamepad... exit!
        if (GamepadManager.Instance.PadCount() < 1)
            return;

        // If the top screen isnt the campaign screen... exit
        if (ScreenManager.Instance.GetTopScreen().GetType().Name != typeof(CampaignScreenContext).Name)
            return;

        // Both bounds are computed every frame because the map content moves each frame and the
        // sprites' bounds move with it.
        Bounds mapBounds = m_currentMap.m_mapSprite.CalculateBounds(m_currentMap.transform);
        Bounds mapClampingBounds = m_currentMap.m_boundsSprite.CalculateBounds(m_currentMap.transform);

        if (m_campaignMapScrollerState == CampaignMapScrollerState.CampaignMapReceivingControllerInput)
        {
            // Stick values are negated so pushing the stick moves the view that way by dragging
            // the map the opposite way.
            float rawMotionX = -GamepadManager.Instance.getAnalog(ControllerAnalogs.RightStickX);
            float rawMotionY = -GamepadManager.Instance.getAnalog(ControllerAnalogs.RightStickY);

            // Example: a full deflection of 1.0 on X moves the map 0.04 units this frame; 0.5
            // moves it 0.02.
            Vector3 motionAmount = new Vector3(rawMotionX * m_mapMotionScale, rawMotionY * m_mapMotionScale, 0);

            Vector3 posOfCamTop = mapBounds.center + mapBounds.extents + motionAmount;
            Vector3 posOfCamBottom = mapBounds.center - mapBounds.extents + motionAmount;
            Vector3 mapPosition = m_currentMap.m_mapContentToMove.transform.position;

            mapPosition += motionAmount;

            m_currentMap.m_mapContentToMove.transform.position = mapPosition;

            if (!ContainsXY(mapClampingBounds, posOfCamTop) || !ContainsXY(mapClampingBounds, posOfCamBottom))
                m_campaignMapScrollerState = CampaignMapScrollerState.CampaignMapReturningFromOverscroll;
        }
        else if (m_campaignMapScrollerState == CampaignMapScrollerState.CampaignMapReturningFromOverscroll)
        {
            // first find the general direction back to the map
            Vector3 motionAmount = (mapClampingBounds.center - mapBounds.center);
            // Z is zeroed before normalizing so depth differences never shorten the planar step or
            // push the map off its plane.
            motionAmount.z = 0;
            // If both centers coincide the vector is zero and stays zero, so the map simply does
            // not move.
            motionAmount.Normalize();

            // multiply the direction by the motion scale
            motionAmount = motionAmount * m_mapMotionScale;

            // now move the map in the direction we want
            Vector3 mapPosition = m_currentMap.m_mapContentToMove.transform.position + motionAmount;
            m_currentMap.m_mapContentToMove.transform.position = mapPosition;

            if (ContainsXY(mapClampingBounds, mapBounds.max + motionAmount) && ContainsXY(mapClampingBounds, mapBounds.min + motionAmount))
                m_campaignMapScrollerState = m_mapInFocus ? CampaignMapScrollerState.CampaignMapReceivingControllerInput : CampaignMapScrollerState.CampaignMapNoScrollAction;
        }
        else if (m_campaignMapScrollerState == CampaignMapScrollerState.CampaignMapSnappingToNode)
        {
            // first figure out what the direction should be...
            m_snappingDirectionVector = m_crossHair.transform.position - m_targetObjectToSnap.transform.position;
            m_snappingDirectionVector.z = 0;
            m_snappingDirectionVector.Normalize();

            // multiply the direction by the motion scalar
            m_snappingDirectionVector = m_snappingDirectionVector * m_mapMotionScale;

            // now move the map in the direction we want
            Vector3 mapPosition = m_currentMap.m_mapContentToMove.transform.position + m_snappingDirectionVector;
            m_currentMap.m_mapContentToMove.transform.position = mapPosition;
        }
        else if (m_campaignMapScrollerState == CampaignMapScrollerState.CampaignMapIgnoringInputForTime)
        {
            // Only accumulates; the counter is never reset here, so it keeps growing across
            // repeated entries into this state.
            m_timeIgnoringInput += Time.deltaTime;
        }
    }

    public void LateUpdate()
    {
    }

    private static bool ContainsXY(Bounds outer, Vector3 point)
    {
        return point.x >= outer.min.x && point.x <= outer.max.x && point.y >= outer.min.y && point.y <= outer.max.y;
    }

    private void UpdateMissionNodesList()
    {
        m_currentMapNodes = new List<GameObject>();
        // Inactive nodes are excluded, so the list reflects only nodes visible when the map
        // changes.
        m_currentMapNodes.AddRange(m_currentMap.gameObject.GetComponentsInChildren<CampaignNodeButton>(false).Select(i => i.gameObject).ToList());
    }

    public void OnCampaignMapChanged(object sender, OnCampaignMapChange args)
    {
        UpdateMissionNodesList();
    }

    public void FocusChanged(bool mapInFocus)
    {
        // Focus is recorded even without a gamepad, but the state and crosshair only change when a
        // pad is connected.
        m_mapInFocus = mapInFocus;

        if (GamepadManager.Instance.PadCount() < 1)
            return;

        if (m_mapInFocus)
        {
            m_campaignMapScrollerState = CampaignMapScrollerState.CampaignMapReceivingControllerInput;
            m_crossHairAlpha.Play();
        }
        else
        {
            // Losing focus mid-snap moves into the timed ignore state instead of stopping, so the
            // snap is not followed by immediate stick input.
            if (m_campaignMapScrollerState == CampaignMapScrollerState.CampaignMapSnappingToNode)
                m_campaignMapScrollerState = CampaignMapScrollerState.CampaignMapIgnoringInputForTime;
            else
                m_campaignMapScrollerState = CampaignMapScrollerState.CampaignMapNoScrollAction;

            m_crossHairAlpha.PlayReverse();
        }
    }
}
