/*
 * Each time the object is enabled, may deactivate it depending on deviceType and the running
 * platform.
 */
using UnityEngine;

public class SetActiveByDevice : MonoBehaviour
{
	public enum DeviceType
	{
		Android,
		IPhone,
		Standalone,
		NotStandalone,
		All
	}

	public DeviceType deviceType = DeviceType.All;

	private void OnEnable()
	{
		// NotStandalone and All never hide the object.
		if (deviceType == DeviceType.NotStandalone || deviceType == DeviceType.All)
		{
			return;
		}
		if (deviceType == DeviceType.Standalone)
		{
			// Standalone hides the object on every platform.
			base.gameObject.SetActive(false);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			// On Android, only the Android setting stays visible. On iPhone, only the IPhone
			// setting stays visible. On other platforms, both settings stay visible.
			if (deviceType != DeviceType.Android)
			{
				base.gameObject.SetActive(false);
			}
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer && deviceType != DeviceType.IPhone)
		{
			base.gameObject.SetActive(false);
		}
	}
}
