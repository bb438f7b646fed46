/*
 * On click, hides one set of windows and shows another through NGUITools.SetActive. Start builds
 * both sets once, from names looked up with GameObject.Find and from directly assigned objects.
 * The sets are not rebuilt afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonSetWindowsVisibility : MonoBehaviour 
{
	// Structures to specify the windows to Hidden/Show
	public List<string> HiddenWindows;
	public List<string> VisibleWindows;
	public List<GameObject> HiddenWindowsObjs;
	public List<GameObject> VisibleWindowsObjs;
	
	private List<GameObject> go_Hidden;
	private List<GameObject> go_Visible;
	
	public void Start()
	{		
		go_Hidden = new List<GameObject>();
		go_Visible = new List<GameObject>();

		
		if (HiddenWindows != null && HiddenWindows.Count > 0)
		{				
			foreach (string windowName in HiddenWindows)
			{
				// GameObject.Find returns only active objects, so a named window must be active
				// when Start runs or it is skipped for good.
				GameObject window = GameObject.Find(windowName);
				if (window != null)
				{
					go_Hidden.Add(window);
				}
			}
		}			
				
		if (VisibleWindows != null && VisibleWindows.Count > 0)
		{
			foreach (string windowName in VisibleWindows)
			{
				GameObject window = GameObject.Find(windowName);
				if (window != null)
				{
					go_Visible.Add(window);
				}					
			}
		}
		
		if (HiddenWindowsObjs != null && HiddenWindowsObjs.Count > 0)
		{
			foreach (GameObject window in HiddenWindowsObjs)
			{
				if (window != null)
				{
					go_Hidden.Add(window);
				}
			}
		}
		

		if (VisibleWindowsObjs != null && VisibleWindowsObjs.Count > 0)
		{
			foreach (GameObject window in VisibleWindowsObjs)
			{			
				if (window != null)
				{
					go_Visible.Add(window);
				}
			}
		}
		
		UIEventListener.Get(gameObject).onClick += ButtonPress;
	}
	
	
	/// <summary>
	/// Hiding runs before showing, so a window listed in both sets ends up visible.
	/// </summary>
	public void ButtonPress(GameObject go)
	{
		if (go_Hidden != null && go_Hidden.Count > 0)
		{		
			foreach (GameObject gameObj in go_Hidden)
			{					
				// Entries can be destroyed after Start; Unity's overloaded null check skips those
				// objects.
				if (gameObj != null)
				{
					NGUITools.SetActive(gameObj, false);
				}
			}
		}	
	
		
		if(go_Visible != null && go_Visible.Count > 0)
		{			
			foreach (GameObject gameObj in go_Visible)
			{					
				if (gameObj != null)
				{
					NGUITools.SetActive(gameObj, true);
				}
			}
		}
	}

}
