/*
 * Marker showing the active character, placed under a node button's parent and slid between
 * positions by a position tween. IsAnimatingSliding is true from the start of a slide until the
 * tween finishes.
 */
using UnityEngine;

public class MapMarkerContent : MonoBehaviour 
{
	[SerializeField]
	private UISprite m_characterSprite;
	
	[SerializeField]
	private TweenPosition m_positionTween;
	
	public bool IsAnimatingSliding;
	
	private void Awake()
	{
		string markerString = "map_marker_" + CarnageOnlineManager.Instance.Client.ActiveCharacterName;
		m_characterSprite.spriteName = markerString;
	}
	
	void OnEnable()
	{
		// Repeated on every enable, so the sprite follows a character change made while the marker
		// was hidden.
		string markerString = "map_marker_" + CarnageOnlineManager.Instance.Client.ActiveCharacterName;
		m_characterSprite.spriteName = markerString;
	}
	
	public void AppearAboveButton(CampaignNodeButton nodeButton)
	{
		// Takes the button's parent and resets the local transform, so the marker sits at that
		// parent's origin with unit scale.
		this.transform.parent = nodeButton.transform.parent;
		
		this.transform.localPosition = Vector3.zero;
		this.transform.localScale = Vector3.one;
		this.transform.localRotation = Quaternion.identity;
	}
	
	public void TranslateByVectorAnimated(Vector3 v, float time)
	{
		IsAnimatingSliding = true;
		
		// v is converted through this transform's inverse and added to the current local position
		// to give the tween's end point.
		Vector3 newPos = this.transform.localPosition + transform.InverseTransformVector(v);
		
		m_positionTween.from = this.transform.localPosition;
		m_positionTween.to = newPos;
		
		m_positionTween.duration = time;
		
		// Added as one-shot, so each call registers a fresh handler that is removed after it
		// fires.
		EventDelegate.Add(m_positionTween.onFinished, () => 
		                  {
		                  	IsAnimatingSliding = false;
		                  }
		                  ,true);
		
		// ResetToBeginning then PlayForward restarts the tween even if a previous slide is still
		// running.
		m_positionTween.ResetToBeginning();
		m_positionTween.PlayForward();
	}
}
