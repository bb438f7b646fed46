/*
 * A click handler that pauses or resumes by setting the game speed. It can also switch the
 * gameplay camera to a named pause policy, or back to the previous policy.
 */
using UnityEngine;

using Rules;

public class ButtonPause : MonoBehaviour 
{
	public bool DoPause = false;
	public string PauseCameraPolicy = "";
	
	private CameraPolicy m_pauseCameraPolicy;
	
	// Use this for initialization
	void Start () 
	{
		// An empty name leaves the policy null, so clicks change only the game speed and never
		// touch the camera.
		if(!string.IsNullOrEmpty (PauseCameraPolicy))
		{
			m_pauseCameraPolicy = RulesManager.Instance().GetByName<CameraPolicy>(PauseCameraPolicy);
		}
		
		UIEventListener.Get(gameObject).onClick += ButtonPress;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	public void ButtonPress(GameObject go)
	{
		if(DoPause)
		{
			// Speed is written only when it would change. Pausing sets 0 from any positive speed,
			// while resuming sets 1 only from 0 or below, so a running speed such as 2 is kept.
			if(Singleton<GameManager>.Instance.GameSpeed > 0.0f)
			{
				Singleton<GameManager>.Instance.GameSpeed = 0.0f;
			}
			
			if(m_pauseCameraPolicy != null)
			{
				Singleton<LevelManager>.Instance.GameplayCamera.SwitchToCameraPolicy(m_pauseCameraPolicy,Singleton<LevelManager>.Instance.MainPlayer.go);
			}
		}
		else
		{
			if(Singleton<GameManager>.Instance.GameSpeed <= 0.0f)
			{
				Singleton<GameManager>.Instance.GameSpeed = 1.0f;
			}
			
			if(m_pauseCameraPolicy != null)
			{
				Singleton<LevelManager>.Instance.GameplayCamera.SwitchToPreviousCameraPolicy(Singleton<LevelManager>.Instance.MainPlayer.go);
			}
		}
	}
}
