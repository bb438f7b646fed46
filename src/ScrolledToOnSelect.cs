/*
 * Reports this item to the nearest ScrollToChild among its parents when the item is selected or
 * hovered, so the scroll view can bring it into view.
 */
using UnityEngine;

public class ScrolledToOnSelect : MonoBehaviour
{
	private ScrollToChild m_scrollToChild;

	private void Awake()
	{
	}

	private void Start()
	{
		// Found in Start. If none exists, an error is logged and selection events are ignored.
		m_scrollToChild = GetComponentInParent<ScrollToChild>();
		if (m_scrollToChild == null)
		{
			Debug.LogError("Cannot find ScrollToChild component in parents");
		}
	}

	private void OnSelect(bool selected)
	{
		if (selected && m_scrollToChild != null)
		{
			Debug.Log("we got to OnSelect");
			m_scrollToChild.HandleChildSelected(this);
		}
	}

	/// <summary>
	/// Hover follows the same path as selection, so hovering with the pointer scrolls too.
	/// </summary>
	public void OnHover(bool selected)
	{
		if (selected && m_scrollToChild != null)
		{
			Debug.Log("we got to OnHover");
			m_scrollToChild.HandleChildSelected(this);
		}
	}
}
