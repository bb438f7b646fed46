/*
 * A graphics-settings button whose optionsType picks, at Start, which click handler to attach.
 * Each handler cycles or toggles one setting, or shows, hides or toggles a target object. After a
 * setting changes, the label is rewritten from the live value.
 */
using UnityEngine;

public class GraphicsOptionsButton : MonoBehaviour
{
	public enum OptionsType
	{
		AA,
		ShaderLOD,
		Close,
		Open,
		ToggleObjectByName,
		ShadowProjector,
		VFXEnable,
		PostProcessing,
		Shadows
	}

	public OptionsType optionsType;

	public UILabel buttonLabel;

	public GameObject targetObject;

	/// <summary>
	/// Only read for ToggleObjectByName: when non-empty, it replaces targetObject at Start with the
	/// scene object of that name.
	/// </summary>
	public string targetName = string.Empty;

	/// <summary>
	/// Shader LOD caps, cycled in ascending order by ShaderLOD_ButtonPress.
	/// </summary>
	private static int[] LODs = new int[3]
	{
		149,
		1000,
		1100
	};

	/// <summary>
	/// Close, Open, ToggleObjectByName and ShadowProjector leave the label unchanged.
	/// PostProcessing also leaves it unchanged when the main camera has no bloom component.
	/// </summary>
	private void UpdateButtonText()
	{
		if (buttonLabel == null)
		{
			return;
		}
		if (optionsType == OptionsType.AA)
		{
			if (QualitySettings.antiAliasing == 0)
			{
				buttonLabel.text = "AA: off";
			}
			else
			{
				buttonLabel.text = "AA: " + QualitySettings.antiAliasing + "x";
			}
		}
		else if (optionsType == OptionsType.ShaderLOD)
		{
			buttonLabel.text = "Shader LOD: " + Shader.globalMaximumLOD;
		}
		else if (optionsType == OptionsType.VFXEnable)
		{
			buttonLabel.text = "VFX: " + Singleton<TalviNia.DeviceQualityManager>.Instance.currentDeviceStats.vfxQuality;
		}
		else if (optionsType == OptionsType.PostProcessing)
		{
			GARLETORMobileBloom bloom = Camera.main.GetComponent<GARLETORMobileBloom>();
			if (bloom != null)
			{
				buttonLabel.text = "Bloom: " + bloom.enabled;
			}
		}
		else if (optionsType == OptionsType.Shadows)
		{
			bool shadowsEnabled = Singleton<TalviNia.DeviceQualityManager>.Instance.ShadowsEnabled();
			buttonLabel.text = "Shadows: " + shadowsEnabled;
		}
	}

	public void Start()
	{
		switch (optionsType)
		{
		case OptionsType.AA:
			UIEventListener.Get(base.gameObject).onClick += AA_ButtonPress;
			break;
		case OptionsType.ShaderLOD:
			UIEventListener.Get(base.gameObject).onClick += ShaderLOD_ButtonPress;
			break;
		case OptionsType.Close:
			UIEventListener.Get(base.gameObject).onClick += Close_ButtonPress;
			break;
		case OptionsType.Open:
			UIEventListener.Get(base.gameObject).onClick += Open_ButtonPress;
			break;
		case OptionsType.ToggleObjectByName:
			UIEventListener.Get(base.gameObject).onClick += ToggleObject_ButtonPress;
			if (!string.IsNullOrEmpty(targetName))
			{
				targetObject = GameObject.Find(targetName);
			}
			break;
		// Aims at the first Projector under the object named "host", including inactive children;
		// with none found, clicks do nothing. An object named "host" must exist.
		case OptionsType.ShadowProjector:
		{
			UIEventListener.Get(base.gameObject).onClick += ToggleObject_ButtonPress;
			targetObject = GameObject.Find("host");
			Projector[] projectors = targetObject.GetComponentsInChildren<Projector>(true);
			if (projectors.Length > 0)
			{
				targetObject = projectors[0].gameObject;
			}
			else
			{
				targetObject = null;
			}
			break;
		}
		case OptionsType.VFXEnable:
			UIEventListener.Get(base.gameObject).onClick += VFXEnable_ButtonPress;
			break;
		case OptionsType.PostProcessing:
			UIEventListener.Get(base.gameObject).onClick += PP_ButtonPress;
			break;
		case OptionsType.Shadows:
			UIEventListener.Get(base.gameObject).onClick += Shadows_ButtonPress;
			break;
		}
		UpdateButtonText();
	}

	/// <summary>
	/// Cycles 0 → 2 → 4 → 8 → 0 by doubling; any other value below 8 is also doubled.
	/// </summary>
	public void AA_ButtonPress(GameObject go)
	{
		int antiAliasing = QualitySettings.antiAliasing;
		switch (antiAliasing)
		{
		case 8:
			antiAliasing = 0;
			break;
		case 0:
			antiAliasing = 2;
			break;
		default:
			antiAliasing *= 2;
			break;
		}
		QualitySettings.antiAliasing = antiAliasing;
		UpdateButtonText();
	}

	/// <summary>
	/// Picks the entry after the first cap at or above the current value, wrapping at the end: 149
	/// → 1000 → 1100 → 149. A value below 149 goes to 1000, and one above 1100 goes to 149.
	/// </summary>
	public void ShaderLOD_ButtonPress(GameObject go)
	{
		int nextLOD = 0;
		for (int i = 0; i < LODs.Length; i++)
		{
			if (Shader.globalMaximumLOD <= LODs[i])
			{
				nextLOD = i + 1;
				break;
			}
		}
		if (nextLOD >= LODs.Length)
		{
			nextLOD = 0;
		}
		Shader.globalMaximumLOD = LODs[nextLOD];
		UpdateButtonText();
	}

	/// <summary>
	/// Close only hides the target, while Open and the toggle handler flip its active state.
	/// </summary>
	public void Close_ButtonPress(GameObject go)
	{
		if (targetObject != null)
		{
			targetObject.SetActive(false);
		}
	}

	public void Open_ButtonPress(GameObject go)
	{
		if (targetObject != null)
		{
			targetObject.SetActive(!targetObject.activeSelf);
		}
	}

	public void ToggleObject_ButtonPress(GameObject go)
	{
		if (targetObject != null)
		{
			targetObject.SetActive(!targetObject.activeSelf);
		}
	}

	/// <summary>
	/// Steps the VFX quality one enum value up, wrapping from ultra to off.
	/// </summary>
	public void VFXEnable_ButtonPress(GameObject go)
	{
		TalviNia.DeviceStats.VFXQuality vfxQuality = Singleton<TalviNia.DeviceQualityManager>.Instance.currentDeviceStats.vfxQuality;
		switch (vfxQuality)
		{
		case TalviNia.DeviceStats.VFXQuality.ultra:
			vfxQuality = TalviNia.DeviceStats.VFXQuality.off;
			break;
		default:
			vfxQuality++;
			break;
		}
		Singleton<TalviNia.DeviceQualityManager>.Instance.currentDeviceStats.vfxQuality = vfxQuality;
		UpdateButtonText();
	}

	public void PP_ButtonPress(GameObject go)
	{
		GARLETORMobileBloom bloom = Camera.main.GetComponent<GARLETORMobileBloom>();
		if (bloom != null)
		{
			bloom.enabled = !bloom.enabled;
			UpdateButtonText();
		}
	}

	/// <summary>
	/// Flips the stored shadow flag and applies it to the Light on the object named "Key", as hard
	/// shadows or none; that object and its Light must exist.
	/// </summary>
	public void Shadows_ButtonPress(GameObject go)
	{
		bool shadowsEnabled = !Singleton<TalviNia.DeviceQualityManager>.Instance.currentDeviceStats.shadowsEnabled;
		Singleton<TalviNia.DeviceQualityManager>.Instance.currentDeviceStats.shadowsEnabled = shadowsEnabled;
		Light keyLight = GameObject.Find("Key").GetComponent<Light>();
		keyLight.shadows = (shadowsEnabled ? LightShadows.Hard : LightShadows.None);
		UpdateButtonText();
	}
}
