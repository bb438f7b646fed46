/*
 * Records gameplay events for the player object into its LevelEventTracker. It reads distance and
 * spline position from MovementController, speed from SpeedModel, and elapsed time from the main
 * player's GameplayStatTracker. Start caches these components, so every handler assumes Start has
 * already run. Input events get a frame-stamped ID, while event-node and checkpoint events use
 * their own IDs. Each event goes through the tracker's AddLevelEvent with a progress distance and
 * a metadata dictionary. RestoreGameplay re-enables movement and then fires a rules event to
 * resume progress.
 */
using UnityEngine;
using Utilities;
using Rules;
using System.Collections.Generic;

public class GameplayLogicHandler : MonoBehaviour
{
    MovementController m_movementController;
    LevelEventTracker m_levelEventTracker;
    SpeedModel m_speedModel;
    PlayerHUD m_playerHUD;
    GameplayStatTracker m_gameplayStatTracker;
    public int PerfectRunBoosts;

    public void Awake()
    {
    }

    public void Start()
    {
        m_movementController = gameObject.GetComponent<MovementController>();
        m_levelEventTracker = gameObject.GetComponent<LevelEventTracker>();
        m_speedModel = gameObject.GetComponent<SpeedModel>();

        // Stays null on any object other than the main player, which is what makes DisplayPopup do
        // nothing there.
        m_playerHUD = null;
        // We will assume only two players exist: "MainPlayer" and "Spectator"
        // Only Set playerHUD for the MainPlayer; this will prevent the Spectator
        // From calling any player HUD functions.
        if (LevelManager.Instance.MainPlayer.go == gameObject)
        {
            // Because the playerHUD is it's own stand alone scene as opposed to
            // The children of the player "being" it, we need to grab this
            // in Start once every scene is loaded.
            m_playerHUD = FindObjectOfType(typeof (PlayerHUD)) as PlayerHUD;

            // The player count is checked only on the main player's handler, so other handlers
            // never log this warning.
            if (LevelManager.Instance.Players.Count > 2)
            {
                GARLETORDebug.LogError("Why are there more than 2 players in the scene? ");
            }
        }

        // Taken from the main player even when this handler belongs to another object, so every
        // handler records the main player's time score.
        m_gameplayStatTracker = LevelManager.Instance.MainPlayer.go.GetComponent<GameplayStatTracker>();
    }


    /// <summary>
    /// The popup and the hint each run only when not null, and neither runs unless this handler
    /// found the HUD in Start.
    /// </summary>
    void DisplayPopup(PopupDesc popup, PopupDesc hint = null)
    {
        if (m_playerHUD != null)
        {
            if (popup != null)
            {
                popup.Execute();
            }
            if (hint != null)
            {
                hint.Execute();
            }
        }
    }

    EventNode FetchEventNode(GameObject jumpObj)
    {
        EventNode eventNode = jumpObj.GetComponent<EventNode>();
        // Logs and returns null when the object has no EventNode; callers that read fields from
        // the result need a valid node.
        if (eventNode == null)
        {
            GARLETORDebug.LogError(jumpObj + " is not a valid event node ");
            return null;
        }
        return eventNode;
    }


    void AddInputLevelEvent(string eventName)
    {
        // The frame number makes IDs differ between frames; the same input name recorded twice in
        // one frame produces the same ID.
        string ID = "i" + eventName + "_" + Time.frameCount;
        float progress = m_movementController.TotalDistanceTravelled;

        Dictionary<string,object> metaData = new Dictionary<string,object>();
        metaData.Add("IE", eventName);//Input Event
        metaData.Add("SMCS", m_speedModel.GetCurrentSpeed());// Player speed
        metaData.Add("CT", m_gameplayStatTracker.GetTimeScore());

        // Distance covered inside the current scene, e.g. 350 total with a scene node
        // DistanceValue of 300 gives 50, which the spline path turns into a percentage.
        float sceneDist = m_movementController.TotalDistanceTravelled - m_movementController.m_sceneNode.DistanceValue;
        metaData.Add("CSP", m_movementController.SplinePath.GetPercentage(sceneDist));
        m_levelEventTracker.AddLevelEvent(ID, progress, metaData);
    }


    void AddGameLevelEvent(string ID, float progress, Dictionary<string,object> metaData)
    {
        m_levelEventTracker.AddLevelEvent(ID, progress, metaData);
    }

    public void HandlePrepForJump(GameObject jumpObj)
    {
        EventNode eventNode = FetchEventNode(jumpObj);
        float jumpDist = LevelManager.Instance.GetDistOfEventNode(eventNode);
        float playerDist = m_movementController.TotalDistanceTravelled;
        // This is the remaining distance to the jump node, not a time: a node at 120 with the
        // player at 100 stores 20 under JPE.
        float jumpPrepTime = jumpDist - playerDist;

        // The input event is logged first, then the node event keyed by the node's ID, with the
        // node's own distance as its progress rather than the player's.
        AddInputLevelEvent("OTFA");
        Dictionary<string, object> metaData = new Dictionary<string, object>();
        metaData.Add("JPE", jumpPrepTime);
        AddGameLevelEvent(eventNode.m_ID.ToString(), jumpDist, metaData);
    }

    public void RecordCheckpoint()
    {
        // Keyed by the distance itself, so two checkpoints recorded at the same distance share an
        // ID.
        string ID = "checkpoint_" + m_movementController.TotalDistanceTravelled;
        float progress = m_movementController.TotalDistanceTravelled;
        Dictionary<string, object> metaData = new Dictionary<string, object>();
        float sceneDist = m_movementController.TotalDistanceTravelled - m_movementController.m_sceneNode.DistanceValue;
        metaData.Add("CKSP", m_movementController.SplinePath.GetPercentage(sceneDist));
        metaData.Add("CKT", m_gameplayStatTracker.GetTimeScore());
        metaData.Add("CS", m_movementController.SpeedModel.GetCurrentSpeed());
        AddGameLevelEvent(ID, progress, metaData);
    }

    public void RestoreGameplay()
    {
        // Restore MC
        m_movementController.EnableMovementController();
        // Fired with this object as both sender and target, after movement has been re-enabled.
        Singleton<SceneController>.Instance.RulesHandle.FireEvent("restore_progress", gameObject, gameObject);
    }
}
