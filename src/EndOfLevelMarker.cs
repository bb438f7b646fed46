/*
 * Ends the mission once any player comes within distance of this marker. Update polls every
 * player's position, switches the first one in range to advance movement, and starts a coroutine
 * that waits Delay seconds before ending the mission.
 */
using System.Collections;
using UnityEngine;

public class EndOfLevelMarker : MonoBehaviour {

    /// <summary>
    /// Static, so every marker shares it, and each marker's Start resets it to false.
    /// </summary>
    public static bool delayAnimation;
    static float Delay = 1.0f;

    public float distance = 2.5f;
    public string overrideMissionName;

    private float distanceSqr;
    private bool _triggered;

	void Start ()
    {
        delayAnimation = false;
        // Stored squared so Update can compare it with sqrMagnitude without taking a square root;
        // the default 2.5 gives 6.25.
        distanceSqr = distance * distance;
	}
	
    private IEnumerator EndLevel()
    {
        yield return new WaitForSeconds(Delay);
        // The main player is passed here, whichever player actually reached the marker.
        RulesAffectCallbacks.DoEndMission(Singleton<LevelManager>.Instance.MainPlayer.go, Singleton<LevelManager>.Instance.MainPlayer.go, 0.0f, null, null, overrideMissionName);
    }
 
	// Update is called once per frame
	void Update ()
    {
        if (_triggered == false && Singleton<LevelManager>.Exists)
        {
            for (int i = 0; i < Singleton<LevelManager>.Instance.Players.Count; i++)
            {
                float sqrDist = (Singleton<LevelManager>.Instance.Players[i].go.transform.position - transform.position).sqrMagnitude;

                if (sqrDist <= distanceSqr)
                {
                    delayAnimation = true;

                    MovementController movementController = Singleton<LevelManager>.Instance.Players[i].movementController;
                    movementController.SetMovementBehaviour<MovementAdvance>();
                    movementController.m_endOfLevel = true;
                    StartCoroutine(EndLevel());
                    // Once set, later frames skip the distance check, so the coroutine is started
                    // only once.
                    _triggered = true;
                    break;
                }
            }
        }
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 0.5f);

        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere(transform.position, distance);
        Gizmos.DrawWireSphere(transform.position, distance);
    }
}
