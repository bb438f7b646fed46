/*
 * Sizes a UIWidget on this object to the screen, scaled by the nearest parent UIRoot's
 * pixelSizeAdjustment. It does this on Awake and whenever the object is reparented, and it also
 * runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode, AddComponentMenu("GARLETOR/UI/Screen Reference")]
public class UIScreenRef : MonoBehaviour
{
	private Transform m_transform;
	private UIWidget m_widget;
	
	private void Awake()
	{
		UpdateSize();
	}
	
	void OnTransformParentChanged()
	{
		UpdateSize();
	}
	
	private void UpdateSize()
	{
		if (m_widget == null)
		{
			m_widget = GetComponent<UIWidget>();
			if (m_widget == null)
			{
				m_widget = gameObject.AddComponent<UIWidget>();
				transform.localPosition = Vector3.zero;
			}
		}
		
		UIRoot root = GetComponentInParent<UIRoot>();
		float pixelSizeAdjustment = (root != null ? root.pixelSizeAdjustment : 1.0f);
		
		// A 1920-pixel-wide screen with an adjustment of 0.5 gives a width of 960; without a
		// UIRoot the factor is 1.
		m_widget.width = Mathf.FloorToInt(Screen.width * pixelSizeAdjustment);
		m_widget.height = Mathf.FloorToInt(Screen.height * pixelSizeAdjustment);
	}
	
	private void OnDrawGizmos()
	{
		if (m_transform == null)
		{
			m_transform = transform;
		}
		
		Gizmos.color = Color.magenta;
		Gizmos.matrix = transform.localToWorldMatrix;
		
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds( m_transform );
		Gizmos.DrawWireCube( bounds.center, bounds.size );
	}
}
