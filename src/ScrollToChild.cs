/*
 * Scrolls a panel so that a newly selected child comes into view. ScrolledToOnSelect items report
 * selection and hover here. The first report only records the item. Each later report springs the
 * panel by the distance between the old and new items, when the new item is off screen or
 * alwaysScroll is set.
 */
using UnityEngine;

public class ScrollToChild : MonoBehaviour
{
	public UISlider slider;

	public bool alwaysScroll;

	private UIScrollView m_scrollView;

	private UIPanel m_panel;

	/// <summary>
	/// The item reported last, used as the reference point for the next offset.
	/// </summary>
	private ScrolledToOnSelect m_selectedItem;

	private void Awake()
	{
		m_scrollView = GetComponent<UIScrollView>();
		m_panel = GetComponent<UIPanel>();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void HandleChildSelected(ScrolledToOnSelect nextSelectedItem)
	{
		// With no earlier item there is no offset to compute, and a visible item needs no scroll,
		// so in both cases the item is only stored.
		if (m_selectedItem != null && (!m_panel.IsVisible(nextSelectedItem.transform.position) || alwaysScroll))
		{
			// Reselecting the same item does nothing.
			if (m_selectedItem != nextSelectedItem)
			{
				Vector3 vector = ComputeScrollingOffset(m_selectedItem, nextSelectedItem);
				// On an axis the scroll view cannot move along, the panel keeps its current
				// position.
				if (!m_scrollView.canMoveHorizontally)
				{
					vector.x = m_panel.cachedTransform.localPosition.x;
				}
				if (!m_scrollView.canMoveVertically)
				{
					vector.y = m_panel.cachedTransform.localPosition.y;
				}
				// Springs the panel toward the target at a strength of 30.
				SpringPanel springPanel = SpringPanel.Begin(m_panel.cachedGameObject, vector, 30f);
				m_selectedItem = nextSelectedItem;
			}
			return;
		}
		m_selectedItem = nextSelectedItem;
	}

	private Vector3 ComputeScrollingOffset(ScrolledToOnSelect from, ScrolledToOnSelect to)
	{
		// Both positions are taken in the panel's local space. Moving the panel by their
		// difference puts the new item where the old one was. For example, with the panel at y 0,
		// the old item at y 0 and the new item at y -100, the target is y 100.
		Vector3 fromPosition = m_panel.cachedTransform.InverseTransformPoint(from.gameObject.transform.position);
		Vector3 toPosition = m_panel.cachedTransform.InverseTransformPoint(to.gameObject.transform.position);
		Vector3 distance = toPosition - fromPosition;
		return m_panel.cachedTransform.localPosition - distance;
	}
}
