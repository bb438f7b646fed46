/*
 * Turns two-finger touch movement into one pinch callback per gesture. Each frame it compares the
 * distance between the first two touches now with their distance one frame earlier. When both
 * touches moved, their relative motion exceeds the threshold and the latch is clear, it raises
 * OnPinchOut if the fingers drew together or OnPinchIn if they spread apart. It then sets the
 * latch, so no further callback fires until the touches end.
 */
using System;

public class PinchToZoomCapture : UnityEngine.MonoBehaviour
{
    public Action OnPinchOut;
    public Action OnPinchIn;

    [UnityEngine.SerializeField]
    private float m_threshold = 1;
    
	/// <summary>
	/// Set after a callback fires, so a single continuous pinch raises only one event.
	/// </summary>
	private bool m_needsTouchToEnd;

    private void Update()
    {
        // With fewer than two touches there is no pinch; a full release also clears the latch
        // here.
        if (!UnityEngine.Input.touchSupported || UnityEngine.Input.touchCount < 2)
        {
            if (UnityEngine.Input.touchCount == 0)
            {
                m_needsTouchToEnd = false;
            }
            return;
        }

        var t1 = UnityEngine.Input.GetTouch(0);
        var t2 = UnityEngine.Input.GetTouch(1);
        
        
        // This is the length of the difference between the two deltas, so two fingers moving
        // together in parallel give a value near zero.
        var prevMagnitude = (t1.deltaPosition - t2.deltaPosition).magnitude;

		var prevPos1 = t1.position - t1.deltaPosition;
		var prevPos2 = t2.position - t2.deltaPosition;

    	var prevTouchDeltaMag = (prevPos1 - prevPos2).magnitude;
        var touchDeltaMag = (t1.position - t2.position).magnitude;

        // Positive when the fingers drew together: a separation of 200 last frame and 180 now
        // gives 20, sign 1, and OnPinchOut.
        var distance = prevTouchDeltaMag - touchDeltaMag;
        var distanceSign = Math.Sign(distance);

        if (prevMagnitude > m_threshold 
            && t1.phase == UnityEngine.TouchPhase.Moved 
            && t2.phase == UnityEngine.TouchPhase.Moved 
            && !m_needsTouchToEnd
        )  
        {        	
	        // A direction with no subscriber neither fires nor sets the latch, so the other
	        // direction can still fire later in the same gesture.
	        if (distanceSign > 0 && OnPinchOut != null)
	        {
	            OnPinchOut();
				m_needsTouchToEnd = true;
	        }
	        else if (distanceSign < 0 && OnPinchIn != null)
	        {
	            OnPinchIn();
	            m_needsTouchToEnd = true;
	        }
        }

        // The latch clears when both of the first two touches end or cancel in the same
        // frame, or once no touches remain.
        if (t1.phase == UnityEngine.TouchPhase.Ended ||
            t1.phase == UnityEngine.TouchPhase.Canceled)
        {
        	if (t2.phase == UnityEngine.TouchPhase.Ended ||
            	t2.phase == UnityEngine.TouchPhase.Canceled)
        	{
				m_needsTouchToEnd = false;
			}
		}
    }
}
