using UnityEngine;

/// <summary>
/// Enable shadow projectors based on platform and device support.
/// </summary>
public class ShadowProjectorHelper : MonoBehaviour
{
	/// <summary>
	/// Force the projector to be on regardless of device support.
	/// </summary>
	public bool forceProjectorOn = false;

	/// <summary>
	/// Enable the projector if shadows are not supported and the device allows it.
	/// Turn this off to customize your projectors.
	/// </summary>
	public bool enableIfShadowsNotSupported = true;

	/// <summary>
	/// The projector.
	/// </summary>
	private Projector projector;

	// Use this for initialization
	void Start()
	{
		bool turnOn = enableIfShadowsNotSupported && !SystemInfo.supportsShadows;
		
		// Check with device support too.
		if( turnOn && Singleton<TalviNia.DeviceQualityManager>.Exists )
		{
			// The device quality profile has the final say, so an unsupported-shadow device can
			// still keep the projector off.
			turnOn = Singleton<TalviNia.DeviceQualityManager>.Instance.currentDeviceStats.shadowProjectors;
		}
		else
		{
			// Without a DeviceQualityManager the projector stays off unless forced.
			turnOn = false;
		}
		
		// Turn the projector on?
		if( forceProjectorOn || turnOn )
		{
			// forceProjectorOn skips every support check. This script only ever enables the
			// projector and never disables one.
			projector = GetComponent<Projector>();
			// A missing Projector component is skipped silently.
			if( projector != null )
			{
				projector.enabled = true;
			}
		}
	}
}
