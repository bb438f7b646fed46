/*
 * Turns its GameObject off in Start whenever buildType is set to anything other than ReleaseBuild.
 */
using UnityEngine;

public class ActiveByBuildType : MonoBehaviour {

	public enum DeviceType
	{
		DebugBuild,
		ReleaseBuild
	}

	public DeviceType buildType = DeviceType.ReleaseBuild;

	// Use this for initialization
	void Start () {
		if( buildType != DeviceType.ReleaseBuild )
		{
			gameObject.SetActive(false);
		}
	}
}
