/*
 * Blinks a renderer as a timed hazard. It waits delay seconds, then alternates between visible for
 * activeTimer and hidden for idleTimer; state 0 is idle and 1 is active.
 */
using UnityEngine;

public class TestHazard : MonoBehaviour 
{
	private Renderer myRenderer;
	public float idleTimer = 2f;
	public float activeTimer = 1.5f;
	public float delay = 1f;
	private int state = 0;
	// Use this for initialization
	void Start () 
	{
		myRenderer = gameObject.GetComponent<Renderer>();
		currentTimer = delay;
	}
	
	private float currentTimer;
	// Update is called once per frame
	void Update () 
	{
		currentTimer -= Time.deltaTime;
		
		if(state == 0)//Idle state
		{
			if(currentTimer <= 0)
			{
				ToggleHazard(true);
			}
		}
		else if(currentTimer <= 0)
		{
			ToggleHazard(false);
		}
	
	}
	
	/// <summary>
	/// Each toggle resets the timer to the new phase's length.
	/// </summary>
	private void ToggleHazard (bool bState)
	{
		if(bState)
		{
			state = 1;
			myRenderer.enabled = true;
			currentTimer = activeTimer;
		}
		else
		{
			state = 0;
			myRenderer.enabled = false;
			currentTimer = idleTimer;
		}
	}
}
