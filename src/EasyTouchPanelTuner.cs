/*
 * An empty MonoBehaviour: its constructor, Start and Update do nothing.
 */
using UnityEngine;

public class EasyTouchPanelTuner : MonoBehaviour 
{
	public EasyTouchPanelTuner () 
	{
	}
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
		
	}
}
