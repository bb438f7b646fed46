/*
 * Runs a sequence of hazard waves after the main player first enters this object's trigger
 * collider. Each wave's hazards are switched on for m_activeTimer seconds. They are then reset and
 * switched off for m_idleTimer seconds before the next wave begins. The always-on wave is enabled
 * from the first wave until the last one ends. startWave and endWave do the same two steps when
 * called from outside, which is how waves can advance while m_triggerOverride stops the timed
 * loop.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HazardController : MonoBehaviour {
	public enum State {
		Active,
		Idle
	}
	public State m_state = State.Idle;
	public float m_activeTimer = 1.5f;
	public float m_idleTimer = 2f;
	public float m_initialDelay = 0f;
	float m_currentTimer = 0;
    bool beenActivated = false;
    bool beenCompleted = false;
	int currentWave = 0;

	public bool m_triggerOverride;
	
	[Serializable]
	public class HazardWaves{
		public GameObject[] m_Hazards;
		private Hazard[] m_HazardsConverted;
			
		/// <summary>
		/// Rebuilt on every call, collecting Hazard components from children including inactive
		/// ones, so hazards switched off earlier are still found.
		/// </summary>
		private void convertHazards(){
			List<Hazard> converted = new List<Hazard>();
			for (int i = 0, imax = m_Hazards.Length; i < imax ; i++) {
				converted.AddRange(m_Hazards[i].GetComponentsInChildren<Hazard>(true));
			}
			m_HazardsConverted = converted.ToArray();
		}
		public void triggerWave(){
			convertHazards();
			for (int i = 0, imax = m_HazardsConverted.Length; i < imax ; i++) {
				m_HazardsConverted[i].gameObject.SetActive(true);
			}
		}
		public void disableWave(){
			convertHazards();
			for (int i = 0, imax = m_HazardsConverted.Length; i < imax ; i++) {
				m_HazardsConverted[i].resetHazard();
				m_HazardsConverted[i].gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Waves run in array order, and currentWave indexes the one in play.
	/// </summary>
	public HazardWaves[] m_waves = new HazardWaves[0];
	public HazardWaves m_alwaysOnWave = new HazardWaves();
	
	
	// Use this for initialization
	void Start () {
		m_currentTimer = m_initialDelay;
	}
	
	public void startWave(){
		m_state = State.Active;
		m_currentTimer = m_activeTimer;
		m_alwaysOnWave.triggerWave();
		m_waves[currentWave].triggerWave();
	}
	
	public void endWave(){
		m_state = State.Idle;
		m_currentTimer = m_idleTimer;

		m_waves[currentWave].disableWave();
		currentWave++;
		if (currentWave >= m_waves.Length){
			beenCompleted = true;
			m_alwaysOnWave.disableWave();
		}
	}
	
	// Update is called once per frame
	void Update () {
        if (beenActivated && !beenCompleted && !m_triggerOverride)
        {
            // The countdown finishes before any phase change. With m_initialDelay at 0, the first
            // wave starts on the first frame after activation.
            if (m_currentTimer > 0f)
            {
                m_currentTimer -= Time.deltaTime;
                return;
            }
            switch (m_state)
            {
                case State.Idle:
                    m_state = State.Active;
                    m_currentTimer = m_activeTimer;
                    m_alwaysOnWave.triggerWave();
                    m_waves[currentWave].triggerWave();
                    break;
                case State.Active:
                    m_state = State.Idle;
                    m_currentTimer = m_idleTimer;

                    m_waves[currentWave].disableWave();
                    currentWave++;
                    // After the last wave the controller is marked complete, and Update does
                    // nothing from then on.
                    if (currentWave >= m_waves.Length)
                    {
                        beenCompleted = true;
                        m_alwaysOnWave.disableWave();
                    }
                    break;
            }
        }
	
	}

    public void OnTriggerEnter(Collider other)
    {
        // Only the main player, and only with combat data, starts the sequence. The flag is never
        // cleared, so the sequence starts once.
        if (!beenActivated)
        {
            var ac = ComponentAccessor.GetAccessor(other.gameObject);
            CombatData combatData = ac.combatData;
            if (combatData != null && other.gameObject == Singleton<LevelManager>.Instance.MainPlayer.go)
            {
                if (!beenActivated) {
                    beenActivated = true;
                }
            }
        }
    }
}
