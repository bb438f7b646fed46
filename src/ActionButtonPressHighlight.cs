using UnityEngine;

/// <summary>
/// Turns the highlight objects on while a touch that began on this object's collider stays down.
/// </summary>
public class ActionButtonPressHighlight : MonoBehaviour
{
	public GameObject[] HighlightObjects;
    private bool m_highlightOn;
    /// <summary>
    /// Index into Input.touches of the touch that started the highlight, not a fingerId.
    /// </summary>
    private int m_touchID;

    private void Start()
    {
        this.SetHighlightState(false);
    }

    private void SetHighlightState(bool highlight)
    {
	    int numHighlightObjects = this.HighlightObjects.Length;
	    for (int i = 0; i < numHighlightObjects; ++i)
	    {
			GameObject highlightObject = this.HighlightObjects[i];
		    highlightObject.SetActive(highlight);
	   	}

	    this.m_highlightOn = highlight;
    }

    private void Update()
    {
        if (!this.m_highlightOn)
        {
            // Touches are only tested when an EasyTouch camera exists to cast rays from.
            bool touchEnabled = EasyTouch.instance != null &&           // doesn't exist in all the scenes
            EasyTouch.instance.easyTouchCamera != null && Input.touches.Length > 0; 
            
			if(touchEnabled)
            {
	            // we have to do this because theres no way to know exactly what touch is associated with the gameobject
				// so we need to check them all
	            int totalTouches = Input.touchCount;
	            for (int i = 0; i < totalTouches; i++)
	            {
		            Touch indexTouch = Input.GetTouch(i);
					// Only touches that begin this frame can start a highlight; a finger sliding
					// onto the button does not.
					if (indexTouch.phase == TouchPhase.Began)
					{
						Ray screenPointToRay = EasyTouch.instance.easyTouchCamera.ScreenPointToRay(indexTouch.position);
						// Only colliders on the EasyTouch layer are hit, at the ray origin on the
						// camera plane.
						Collider2D collider2D = Physics2D.OverlapPoint(screenPointToRay.origin, 1 << LayerMask.NameToLayer("EasyTouch"));
						
						if (collider2D != null && collider2D.gameObject == this.gameObject)
						{
							this.SetHighlightState(true);
							// Stores the index for later frames; indices can shift when other
							// touches end.
							this.m_touchID = i;
							break;
						}
					}
				}
            }
        }
        else if (this.m_touchID < Input.touchCount)
        {
            Touch touchInfo = Input.GetTouch(this.m_touchID);
            if (touchInfo.phase == TouchPhase.Canceled || touchInfo.phase == TouchPhase.Ended)
            {
                this.SetHighlightState(false);
            }
            else if (touchInfo.phase == TouchPhase.Stationary && EasyTouch.instance != null && EasyTouch.instance.easyTouchCamera != null)
            {
                Ray screenPointToRay = EasyTouch.instance.easyTouchCamera.ScreenPointToRay(touchInfo.position);
                Collider2D collider2D = Physics2D.OverlapPoint(screenPointToRay.origin, 1 << LayerMask.NameToLayer("EasyTouch"));
                if (collider2D == null || collider2D.gameObject != this.gameObject)
                {
                	// in the old solution, if we moved the finger away from the button, the button(s) would not disable itself
					// making it appear like the button was pressed/active even with out getting the touch end event.  It was hard
					// to trigger this.  With the new solution of tracking the touch id the button will be disabled and not cause
					// a problem.
					
                    this.SetHighlightState(false);
                }
            }
        }
        else
        {
            this.SetHighlightState(false);
        }
    }
}
