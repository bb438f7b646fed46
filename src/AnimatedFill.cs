/*
 * Each frame copies the public fillAmount and invert fields onto the required UISprite, which is
 * fetched once in Start.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class AnimatedFill : MonoBehaviour {
	
	private UISprite m_sprite;
	public float fillAmount = 0;
	public bool invert = false;

	void Start () {
		m_sprite = GetComponent<UISprite>();	
	}
	
	void Update () {
		m_sprite.fillAmount = fillAmount;
		m_sprite.invert = invert;
	}
}
