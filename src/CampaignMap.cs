/*
 * Runs the campaign map's two animations: the node layer fading in and out, and the map content
 * scrolling. Awake caches the content's start position and the tweens' forward curves, and builds
 * a reversed fade curve. Each public method points a tween at the right curve, start and end. The
 * scroll methods set IsAnimatingScrolling and clear it in a one-shot onFinished handler.
 */
using UnityEngine;

public class CampaignMap : MonoBehaviour
{
	public UISprite m_mapSprite;
	public UISprite m_boundsSprite;
	
	public GameObject m_mapContentToMove;
	public string m_mapNameLocId;

	[SerializeField]
	private GameObject m_nodesRoot;
	
	[HideInInspector]
	public bool IsAnimatingScrolling = false;
	
	[SerializeField]
	private TweenAlpha m_nodesRootAlphaTween;
	private AnimationCurve m_nodesRootAlphaTweenForwardCurve;
	private AnimationCurve m_nodesRootAlphaTweenReverseCurve;
	
	[SerializeField]
	private TweenPosition m_mapContentPositionTween;
	private AnimationCurve m_mapContentPositionForwardCurve;
	
	/// <summary>
	/// The content's local position at Awake, which CenterToStartAnimated scrolls back to.
	/// </summary>
	private Vector3 m_startingMapContentLocalPosition;

	void Awake()
	{
		m_startingMapContentLocalPosition = m_mapContentToMove.gameObject.transform.localPosition;
		m_nodesRootAlphaTweenForwardCurve = m_nodesRootAlphaTween.animationCurve;
		// Flipping the fade curve both horizontally and vertically over the tween's duration gives
		// the curve that HideNodesAnimated uses when it plays the tween in reverse.
		m_nodesRootAlphaTweenReverseCurve = 
			m_nodesRootAlphaTween.animationCurve.GetHorizontallyFlippedCurve(m_nodesRootAlphaTween.duration).GetVerticallyFlippedCurve(m_nodesRootAlphaTween.duration);
		
		m_mapContentPositionForwardCurve = m_mapContentPositionTween.animationCurve;
	}
	
	void Start()
	{
	}

	public void ShowNodes()
	{
		float originalDuration = m_nodesRootAlphaTween.duration;
		m_nodesRoot.SetActive(true);
		
		m_nodesRootAlphaTween.animationCurve = m_nodesRootAlphaTweenForwardCurve;
		// The final true argument to EventDelegate.Add makes the handler one-shot, so the duration
		// is restored once and handlers do not pile up across calls.
		EventDelegate.Add(m_nodesRootAlphaTween.onFinished, () =>
		{
			m_nodesRootAlphaTween.duration = originalDuration;
		}, true);
		m_nodesRootAlphaTween.PlayForward();
	}
	
	public void ShowNodesAnimated()
	{
		m_nodesRoot.SetActive(true);
		
		m_nodesRootAlphaTween.animationCurve = m_nodesRootAlphaTweenForwardCurve;
		m_nodesRootAlphaTween.PlayForward();
	}

	public void HideNodesAnimated()
	{
		// Swaps to the flipped curve before PlayReverse, so the fade-out is not just the fade-in
		// run backwards in time.
		m_nodesRootAlphaTween.animationCurve = m_nodesRootAlphaTweenReverseCurve;
		m_nodesRootAlphaTween.PlayReverse();
	}

	public void CenterToStartAnimated()
	{
		IsAnimatingScrolling = true;
		
		// The tween starts from wherever the content is now rather than from a stored value, so
		// centering works after any drag or earlier scroll.
		m_mapContentPositionTween.from = m_mapContentToMove.gameObject.transform.localPosition;
		m_mapContentPositionTween.to = m_startingMapContentLocalPosition;
		m_mapContentPositionTween.animationCurve = m_mapContentPositionForwardCurve;
		m_mapContentPositionTween.ResetToBeginning();
		
		EventDelegate.Add(m_mapContentPositionTween.onFinished, () =>
		{
		IsAnimatingScrolling = false;
		}, true);
		m_mapContentPositionTween.PlayForward();
	}

public void TranslateByVectorAnimated(Vector3 v)
{
	// The offset v is passed through the content's InverseTransformVector and then added to its
	// current local position, which gives the target of the scroll.
	Vector3 endTranslationPosition = m_mapContentToMove.transform.localPosition + m_mapContentToMove.gameObject.transform.InverseTransformVector(v);
		IsAnimatingScrolling = true;
		
		// TweenPosition.Begin drives the content with the serialized tween's duration, and the
		// forward curve is assigned to the returned tween.
		TweenPosition res = TweenPosition.Begin(m_mapContentToMove.gameObject, m_mapContentPositionTween.duration, endTranslationPosition);
		res.animationCurve = m_mapContentPositionForwardCurve;
		
		EventDelegate.Add(res.onFinished, () =>
		{
		IsAnimatingScrolling = false;
		}, true);
}
	
	
	public void TranslateByVectorAnimated(Vector3 v, float time)
	{
		Vector3 endTranslationPosition = m_mapContentToMove.transform.localPosition + m_mapContentToMove.gameObject.transform.InverseTransformVector(v);
		
		IsAnimatingScrolling = true;
		
		float originalDuration = m_mapContentPositionTween.duration;
		m_mapContentPositionTween.from = m_mapContentToMove.transform.localPosition;
		m_mapContentPositionTween.to = endTranslationPosition;
		// Uses the caller's time only for this scroll. The one-shot handler below puts back the
		// original duration and the forward curve, so later scrolls are not affected.
		m_mapContentPositionTween.duration = time;
		m_mapContentPositionTween.ResetToBeginning();
		
		EventDelegate.Add(m_mapContentPositionTween.onFinished, () =>
		{
			m_mapContentPositionTween.animationCurve = m_mapContentPositionForwardCurve;
			m_mapContentPositionTween.duration = originalDuration;
			IsAnimatingScrolling = false;
		}, true);
		m_mapContentPositionTween.PlayForward();
	}
}
