using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Tuning values for the shoot touch panel: the panel range and the largest aim angle.
/// </summary>
public class ShootPanelTuner : EasyTouchPanelTuner {
    public float PanelRange = 200;
    public float MaxAngle = 75;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
