/*
 * When this object gains selection and the target is active, selection passes to the target by
 * setting the UI camera's selected object.
 */
using UnityEngine;

public class ForwardSelection : MonoBehaviour
{
	public GameObject m_forwardSelectionTo;

	private void OnSelect(bool selected)
	{
		if (selected && m_forwardSelectionTo != null && m_forwardSelectionTo.activeSelf)
		{
			UICamera.selectedObject = m_forwardSelectionTo;
		}
	}
}
