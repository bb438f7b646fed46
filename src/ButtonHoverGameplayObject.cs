using UnityEngine;

/// <summary>
/// Sets the HoverTarget visible on hover
/// </summary>
public class ButtonHoverGameplayObject : MonoBehaviour
{
    /// <summary>
    /// Optional; with no target the hover events do nothing.
    /// </summary>
    public GameObject HoverTarget;

	// Use this for initialization
	void Awake () {
        // Hidden from the start so the target only appears while hovered.
        SetHoverTarget(false);
	}
	
    void Start()
    {
        UIEventListener.Get(gameObject).onHover += ButtonHover;
    }

    public void ButtonHover(GameObject go, bool state)
    {
        SetHoverTarget(state);
    }

    void SetHoverTarget(bool enable)
    {
        if( HoverTarget != null )
        {
            HoverTarget.SetActive(enable);
        }
    }
}
