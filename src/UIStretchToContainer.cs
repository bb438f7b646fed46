/*
 * Resizes this widget every frame, in the editor as well, to the container's widget bounds plus an
 * offset, along the axes chosen by style.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("GARLETOR/UI/StretchToContainer")]
public class UIStretchToContainer : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both
	}
	
	public Transform container;
	public Vector2 offset = Vector2.zero;
	public Style style;

	private Transform _transform; 
	private Vector2 _newDimensions;
	private UIWidget _widget;

	void Start()
	{
		_transform = transform;
		if (_widget == null)
			_widget = GetComponent<UIWidget>();
		_newDimensions = new Vector2(_widget.width, _widget.height);
	}
	
	void Update()
	{
		if (container != null && style != Style.None)
        {
            Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(container);
            // The world-space bounds are mapped into the parent's space so the size is in the same
            // local units as the widget.
            Vector3 min = _transform.parent.InverseTransformPoint(bounds.min);
            Vector3 max = _transform.parent.InverseTransformPoint(bounds.max);

            // A container spanning x -50 to 70 with offset 10 gives width 130; the axis that is
            // not stretched keeps the widget's current size.
            _newDimensions.x = max.x - min.x + offset.x;
            _newDimensions.y = max.y - min.y + offset.y;
            if (style == Style.Horizontal)
            {
                // Keeps the unstretched axis at the widget's current height.
                _newDimensions.y = _widget.height;
            }
            else if (style == Style.Vertical)
            {
                _newDimensions.x = _widget.width;
            }
            _widget.width = Mathf.RoundToInt(_newDimensions.x);
            _widget.height = Mathf.RoundToInt(_newDimensions.y);
        }
    }
}
