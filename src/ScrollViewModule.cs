/*
 * Manages the children of a scroll view's grid, or of its table when no grid is set. AddItem
 * creates a prefab instance under that container and appends it to a list. RemoveItem and
 * RemoveAll drop items. Reposition lays out the container again and keeps the scroll view within
 * its bounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrollViewModule : ModuleContext
{
	public UIScrollView panel;

	public UIGrid grid;

	public UITable table;

	private List<GameObject> items = new List<GameObject>();

	public void Start()
	{
	}

	public GameObject AddItem(GameObject itemPrefab, UIPanel targetPanel = null)
	{
		GameObject parent = null;
		if (grid != null)
		{
			parent = grid.gameObject;
		}
		else if (table != null)
		{
			parent = table.gameObject;
		}
		else
		{
			// Without a container, nothing is created and null is returned.
			GARLETORDebug.LogError("ScrollViewModule does not have a grid or table assignment!");
			return null;
		}
		GameObject gameObject = NGUITools.AddChild(parent, itemPrefab);
		// Each item is named by its list position when added: the third item gets the name "2".
		// Names are not renumbered after RemoveItem.
		gameObject.name = items.Count.ToString();
		items.Add(gameObject);
		gameObject.transform.localScale = itemPrefab.transform.localScale;
		if (targetPanel != null)
		{
			UIPanel[] componentsInChildren = gameObject.GetComponentsInChildren<UIPanel>(true);
			foreach (UIPanel uIPanel in componentsInChildren)
			{
				// Lifts any nested panels above targetPanel. For example, a target depth of 5 and
				// a child depth of 2 give 8.
				uIPanel.depth = uIPanel.depth + targetPanel.depth + 1;
			}
		}
		return gameObject;
	}

	public void RemoveAll()
	{
		if (grid != null)
		{
			for (int i = grid.transform.childCount - 1; i >= 0; i--)
			{
				GameObject child = grid.transform.GetChild(i).gameObject;
				// Unparenting takes the child out of the container right away, since Destroy
				// completes later in the frame. Children are walked from the end so the indices
				// stay valid.
				child.transform.parent = null;
				Object.Destroy(child);
			}
		}
		else if (table != null)
		{
			for (int i = table.transform.childCount - 1; i >= 0; i--)
			{
				GameObject child = table.transform.GetChild(i).gameObject;
				child.transform.parent = null;
				Object.Destroy(child);
			}
		}
		// The list is cleared whether or not a container was set.
		items.Clear();
	}

	public void RemoveItem(int ind)
	{
		// ind indexes the items list, and the entries after it shift down once it is removed.
		GameObject gameObject = items[ind];
		items[ind].transform.parent = null;
		items.RemoveAt(ind);
		Object.DestroyImmediate(gameObject);
	}

	public void Reposition()
	{
		// The scroll position is reset before the layout and clamped to the content afterwards.
		panel.ResetPosition();
		if (grid != null)
		{
			grid.Reposition();
		}
		else if (table != null)
		{
			// A table lays itself out on its next update when repositionNow is set, not during
			// this call.
			table.repositionNow = true;
		}
		panel.RestrictWithinBounds(true);
	}
}
