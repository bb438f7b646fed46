using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On click, all listed windows are hidden first and then the visible ones shown. A window in both
/// lists therefore ends up shown.
/// </summary>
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
			// Names are resolved once, in Start, with GameObject.Find, which finds only active
			// objects. A name not found then is dropped and never looked up again.
			foreach (string windowName in HiddenWindows)
			{
				GameObject obj = GameObject.Find(windowName);
				if (obj != null)
				{
					go_Hidden.Add(obj);
				}
			}
		}			
				
		if (VisibleWindows != null && VisibleWindows.Count > 0)
		{
			foreach (string windowName in VisibleWindows)
			{
				GameObject obj = GameObject.Find(windowName);
				if (obj != null)
				{
					go_Visible.Add(obj);
				}					
			}
		}
		
		// Direct references are added after the name lookups and may duplicate them. A duplicate
		// only repeats the same SetActive call.
		if (HiddenWindowsObjs != null && HiddenWindowsObjs.Count > 0)
		{
			foreach (GameObject windowName in HiddenWindowsObjs)
			{
				if (windowName != null)
				{
					go_Hidden.Add(windowName);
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
	
	
	public void ButtonPress(GameObject go)
	{
		if (go_Hidden != null && go_Hidden.Count > 0)
		{		
			foreach (GameObject gameObj in go_Hidden)
			{					
				// This also skips objects destroyed since Start, because Unity's == null is true
				// for them.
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
