/*
 * A container that is told the selected entry's GameObject and reports its item count.
 */
using UnityEngine;

public interface ISingleSelectable
{
	void OnEntrySelected(GameObject selectedEntry);
	int ItemsCount();
}
