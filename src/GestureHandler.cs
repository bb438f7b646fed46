/*
 * Converts an EasyTouch gesture's screen movement into viewport units of EasyTouch's camera,
 * either as a scaled delta or as a per-second velocity; both log an error and return zero when
 * there is no camera.
 */
using UnityEngine;
using TalviNia;
using TalviNia.Tags;

public class GestureHandler
{
	public static Vector3 GestureDeltaPosition(Gesture gesture)
	{
		Camera camera = EasyTouch.GetCamera();
		
		if( camera == null )
		{
			GARLETORDebug.LogError("EasyTouch camera not found.");
			return Vector3.zero;	
		}
		
		Vector3 newDeltaPosition = camera.ScreenToViewportPoint(gesture.deltaPosition);
		
		// Example: for a full-screen camera on a 2000-pixel-wide screen, a 100-pixel drag gives
		// 0.05 in viewport units and 50 after scaling; z is left as returned.
		newDeltaPosition.x *= 1000f;
		
		newDeltaPosition.y *= 1000f;
		
		
		return newDeltaPosition;
	}
	
	public static Vector3 GestureDeltaVelocity(Gesture gesture)
	{
		Vector3 ret = Vector3.zero;
		
		Camera camera = EasyTouch.GetCamera();
		
		if( camera == null )
		{
			GARLETORDebug.LogError("EasyTouch camera not found.");
			return Vector3.zero;	
		}
		
		Vector3 deltaPosition = camera.ScreenToViewportPoint(gesture.deltaPosition);
		// Unlike the delta above, this is not scaled by 1000; a deltaTime of zero gives infinite
		// or NaN components.
		ret = deltaPosition / (gesture.deltaTime);
		
		return ret;
	}
}
