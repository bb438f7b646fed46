using UnityEngine;
 
public class AnimationCurveData : MonoBehaviour {
 
	public AnimationCurve animCurveScaleX;
	public AnimationCurve animCurveScaleY;
	public AnimationCurve animCurvePosX;
	public AnimationCurve animCurvePosY;
	
	/// <summary>
	/// Not shown in the Inspector, so it can be set from code without being exposed.
	/// </summary>
	[HideInInspector] public float t = 1.0f;
	[HideInInspector] public float remainingTime = 1.0f;
	
	/// <summary>
	/// Overall duration to go with the four curves.
	/// </summary>
	public float totalTime = 1.0f;
	
 
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
