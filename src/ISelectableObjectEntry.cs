/*
 * A selectable entry that exposes its GameObject, selection setters, a selection query and a
 * SelectionEvent.
 */
using UnityEngine;

public interface ISelectableObjectEntry
{
	event SelectionEventDelegate SelectionEvent;
	GameObject GetGameObject();
	void SetSelected();
	void SetDeselected();
	bool IsSelected();
}
