/*
 * Hides every listed object each time this component is enabled; EnableObjects shows them all
 * again.
 */
using UnityEngine;

public class UIEnableObjectsOnSignal : MonoBehaviour
{
	public GameObject[] ObjectsToEnable;
	
	void OnEnable()
	{
		foreach (GameObject g in ObjectsToEnable)
			g.SetActive(false);
	}
	
	public void EnableObjects()
	{
        foreach (GameObject g in ObjectsToEnable)
            g.SetActive(true);
	}
}
