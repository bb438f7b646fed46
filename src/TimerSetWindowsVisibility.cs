using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Resolves window names to objects once at Start, then hides and shows them after TimerDuration
/// seconds.
/// </summary>
public class TimerSetWindowsVisibility : MonoBehaviour {

	public List<string> HiddenWindows;												// A list of window IDs that should be hidden
	public List<string> VisibleWindows;												// A list of window IDs that should be visible
	public float TimerDuration;														// Time until triggering the hide windows

	private List<GameObject> go_Hidden;												// List of windows that should be hidden after timer
	private List<GameObject> go_Visible;												// List of windows that should be visible after timer

	///////////////////////////////////////////////////////////////////////////

	public TimerSetWindowsVisibility()
	{
	}
	
	///////////////////////////////////////////////////////////////////////////
		
	public void Start () {
		go_Hidden = new List<GameObject>();
		go_Visible = new List<GameObject>();

		if(HiddenWindows != null && HiddenWindows.Count > 0)
		foreach(string s in HiddenWindows) {
			// Names are looked up only at Start, so windows that are inactive or created later are
			// not found and are skipped.
			GameObject go = GameObject.Find(s);
			
			if(go != null)	
			go_Hidden.Add(go);
		}
		if(VisibleWindows != null && VisibleWindows.Count > 0)
		foreach(string s in VisibleWindows) {
			GameObject go = GameObject.Find(s);
			
			if(go != null)	
			go_Visible.Add(go);
		}

		StartCoroutine(SetVisibilityAfterTime());
	}

	///////////////////////////////////////////////////////////////////////////

	IEnumerator SetVisibilityAfterTime()
	{
		yield return new WaitForSeconds(TimerDuration);

		// Hiding runs before showing, so a window in both lists ends up visible.
		if(go_Hidden != null && go_Hidden.Count > 0)
		foreach(GameObject go in go_Hidden) {
			if(go != null) {
				NGUITools.SetActive(go, false);
			}
		}

		if(go_Visible != null && go_Visible.Count > 0)
		foreach(GameObject go in go_Visible) {
			if(go != null) {
				NGUITools.SetActive(go, true);
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////
}
