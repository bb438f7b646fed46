/*
 * Picks a single bloom component in the scene and applies this component's settings to it. On
 * Start, UpdateBloomSettings looks for the bloom on the main camera, first through Camera.main and
 * then through an object named "Main Camera". It then scans every camera, keeping the chosen bloom
 * and disabling the others, and falls back to the main UI camera if none is found. It switches
 * bloom off on hardware without image effects or render textures. Otherwise it enables bloom with
 * these values only when both enableBloom and the device quality manager allow it. It can be
 * called again later to reapply changed field values.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class MobileBloomSettings : MonoBehaviour 
{
	/// <summary>
	/// Overwritten by the search in UpdateBloomSettings whenever a main camera object is found,
	/// even with null if that object has no bloom.
	/// </summary>
	public GARLETORMobileBloom mobileBloom;
	/// <summary>
	/// Reassigned from Camera.main on every update, so an inspector value does not last.
	/// </summary>
	public Camera MainCamera;
	
	/// <summary>
	/// The three values below reach the bloom only on the branch that enables it.
	/// </summary>
	public bool enableBloom = true;	
	public float intensity = 0.5f;		 
	public float threshhold = 0.6f;
	public float blurWidth = 1.0f;
	
	private void Start() 
	{	
		UpdateBloomSettings();
	}
	
	public void UpdateBloomSettings()
	{
        if (Debug.isDebugBuild)
        {
            var debugInfo = ScreenManager.Instance.MainUICamera.GetComponent<Camera>().GetComponent<TalviNia.OnScreenDebugInfo>();
            if (debugInfo != null)
            {
                debugInfo.enabled = true;
            }
        }

        // Only logs; execution carries on to the rest of the method.
        if (!Singleton<TalviNia.DeviceQualityManager>.Exists)
        {
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
            Debug.LogError("************************************* NO DeviceQualityManager Component Found! ******************************************");
        }

        MainCamera = Camera.main;
        GameObject gameObject = null;
        if(Camera.main != null)
        {
            gameObject = Camera.main.gameObject;
        }
        if (gameObject == null)
        {
            gameObject = GameObject.Find("Main Camera");
        }
        if (gameObject != null)
        {
            mobileBloom = gameObject.GetComponent<GARLETORMobileBloom>();
        }
        // Every other bloom found is disabled and flagged redundant, so at most one found here
        // stays active; e.g. with blooms on cameras A and B in that array order and none on the
        // main camera, A is kept and B is disabled.
        Camera[] cameras = (Camera[])FindObjectsOfType(typeof(Camera));
		foreach(Camera camera in cameras)
		{
			GARLETORMobileBloom localBloomScript = camera.GetComponent<GARLETORMobileBloom>();
			if(localBloomScript != null)
			{
				if(mobileBloom == null)
				{
					mobileBloom = localBloomScript;
				}
				else if(localBloomScript != mobileBloom)
				{
					localBloomScript.enabled = false;
                    localBloomScript.isRedundant = true;
				}
			}
		}
        if (mobileBloom == null)
        {
            mobileBloom = ScreenManager.Instance.MainUICamera.GetComponent<Camera>().GetComponent<GARLETORMobileBloom>();
        }
		// With no bloom anywhere, nothing below runs.
		if(mobileBloom == null)
		{
			return;
		}
        // On such hardware bloom is turned off before any flag or value is written.
        if (!SystemInfo.supportsImageEffects || !SystemInfo.supportsRenderTextures)
        {
            mobileBloom.enabled = false;
            return;
        }

        // These two flags are set whether bloom ends up enabled or not.
        mobileBloom.isFromSettings = true;
		mobileBloom.fastApproximation = true;
		
        // Both switches must be on; if either is off, the bloom is disabled and keeps its previous
        // values.
        if (this.enableBloom && Singleton<TalviNia.DeviceQualityManager>.Instance.BloomEnabled())
		{
			mobileBloom.intensity = intensity;
			mobileBloom.threshhold = threshhold;
			mobileBloom.blurWidth = blurWidth;
			mobileBloom.enabled = true;
		}
		else
		{
			mobileBloom.enabled = false;
		}
	}
}
