/*
 * Drives controller navigation for one UIScreen by following its push, leave, return and pop
 * events. On these events it chooses an NGUI selection, remembers the last selection made inside
 * the screen, and turns off key navigation and key bindings on the screens beneath it. Selection
 * tracking runs through UICamera.onSelect, which is subscribed on push and return and removed on
 * leave and pop. Update restores a lost selection after a short delay, and SelectPushObject picks
 * the first usable object from a fixed order of fallbacks. Update, ScreenPushed and ScreenReturned
 * change no selection while no gamepad is connected.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIScreen))]
public class UIScreenKeyNavigation : MonoBehaviour 
{
    public enum ReturnBehaviour
    {
        SelectPushObject,
        RestoreSelection
    };

	/// <summary>
	/// Number of frames a missing or inactive selection is tolerated; Update falls back on the 11th
	/// frame in a row without one.
	/// </summary>
	private const int NO_SELECTION_FALLBACK_DELAY = 10;
	
	public ReturnBehaviour returnBehaviour = ReturnBehaviour.RestoreSelection;
	/// <summary>
	/// When true, pushing this screen disables key navigation on the screens below it, and popping
	/// it enables that navigation again.
	/// </summary>
	public bool blockSelectionOfUnderlyingScreens = true;
	
	public UIKeyNavigation selectOnPush = null;
	public UIKeyNavigation[] selectOnPushBackups = null;
	public GameObject[] selectFirstChildOf = null;
	
	private UIScreen screen;
	private GameObject lastSelected;
	public GameObject LastSelected { get { return lastSelected; } }
	
	[HideInInspector]
	public List<UIKeyNavigation> keyNavigations;
	[HideInInspector]
	public List<UIKeyBinding> keyBindings;
	
	/// <summary>
	/// Counts consecutive frames without a usable selection; it resets to 0 when a selection exists
	/// and after each fallback.
	/// </summary>
	private int framesOfNoSelection;
	
	void Awake()
	{
		screen = GetComponent<UIScreen>();
		
		RefreshChildComponents();
		
		EventDelegate.Add(screen.OnPushed, ScreenPushed);
		EventDelegate.Add(screen.OnLeft, ScreenLeft);
		EventDelegate.Add(screen.OnReturned, ScreenReturned);
		EventDelegate.Add(screen.OnPopped, ScreenPopped);
		
		// Since we can't count on screens being pushed after any given controller loads, manually call our Screen Pushed function in the
		// event that the screen is pushed by the time awake is recieved.
		if(screen.IsPushed)
		{
			ScreenPushed();
		}
	}
	
	void Update ()
	{
	    if (GamepadManager.Instance.PadCount() == 0)
        {
            return;
        }
		// Only the top screen, with no transition running and no overlays, repairs the selection,
		// so screens underneath never fight over UICamera.selectedObject.
		if (screen != null && screen.IsOnTop && !screen.IsTransitioning && ScreenManager.Instance.OverlayCount == 0)
		{
			// Ensure controller scheme
			if (UICamera.currentScheme != UICamera.ControlScheme.Controller)
			{
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
			}
			
			if (UICamera.selectedObject == null || !UICamera.selectedObject.activeInHierarchy)
			{
				framesOfNoSelection++;
				
				if (framesOfNoSelection > NO_SELECTION_FALLBACK_DELAY)
				{
					// The last selection made inside this screen is preferred, but only while it
					// is still active; otherwise the push-object fallbacks are used.
					if (lastSelected != null && lastSelected.activeInHierarchy)
					{
						UICamera.selectedObject = lastSelected;
					}
					else
					{
						SelectPushObject();
					}
					
					framesOfNoSelection = 0;
				}
			}
			else
			{
				framesOfNoSelection = 0;
			}
		}
	}
	
	void OnDestroy()
	{
		EventDelegate.Remove(screen.OnPushed, ScreenPushed);
		EventDelegate.Remove(screen.OnLeft, ScreenLeft);
		EventDelegate.Remove(screen.OnReturned, ScreenReturned);
		EventDelegate.Remove(screen.OnPopped, ScreenPopped);
	}
    
	/*
	 * Called when the screen can be seen.
	 */
	private void ScreenPushed()
	{
		// Subscribed before the gamepad check, so lastSelected is tracked even while no pad is
		// connected.
		UICamera.onSelect += SelectionChanged;
		
		if (GamepadManager.Instance.PadCount() == 0)
		{
			return;
		}
		
		if (blockSelectionOfUnderlyingScreens)
		{
			List<UIScreen> screenStack = ScreenManager.Instance.GetScreenStack();
			
			for (int i=1; i < screenStack.Count; i++)
			{
				// Ignore the top screen (index 0) and look for any underlying screens
				
				UIScreenKeyNavigation keyNav = screenStack[i].GetComponent<UIScreenKeyNavigation>();
				
				// This disables a screen's components and then stops at the first screen that
				// blocks its own underlying screens, since that screen already handled the ones
				// below it when it was pushed.
				if (keyNav != null)
				{
					// Disable all key navigation for that underlying screen
					
					keyNav.RefreshChildComponents();
					
					// The lists were refreshed just before this loop, so components added since
					// Awake are included, as are inactive ones.
					foreach (UIKeyNavigation keyNavigation in keyNav.keyNavigations)
					{
						if (keyNavigation != null)
						{
							keyNavigation.enabled = false;
						}
					}
					
					foreach (UIKeyBinding keyBinding in keyNav.keyBindings)
					{
						if (keyBinding != null)
						{
							keyBinding.enabled = false;
						}
					}
					
					// Continue down the chain if necessary
					
					if (keyNav.blockSelectionOfUnderlyingScreens)
					{
						break;
					}
				}
			}
		}
		
		if (selectOnPush != null)
		{
			SelectPushObject();
		}
		else
		{
			// Without a push target, a selection that is missing, inactive or outside this screen
			// is cleared, so focus cannot stay on an underlying screen.
			if (blockSelectionOfUnderlyingScreens &&
				(UICamera.selectedObject == null || !UICamera.selectedObject.transform.IsChildOf(screen.transform) || !UICamera.selectedObject.activeInHierarchy))
			{
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject = null;
			}
		}
	}
	
	/*
	 * Called when a screen is traveling off to the background.
	 */
	private void ScreenLeft()
	{
		UICamera.onSelect -= SelectionChanged;
	}
	
	/*
	 * Called when a screen is returning to the foreground from the background.
	 */
	private void ScreenReturned()
	{
		UICamera.onSelect += SelectionChanged;
		
		if (GamepadManager.Instance.PadCount() == 0)
		{
			return;
		}
		
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		
		// RestoreSelection reselects lastSelected if it is still active and otherwise falls back
		// to SelectPushObject; SelectPushObject always uses the fallbacks.
		if (returnBehaviour == ReturnBehaviour.RestoreSelection)
		{
			if (lastSelected != null && lastSelected.activeInHierarchy)
			{
				UICamera.selectedObject = lastSelected;
			}
			else
			{
				SelectPushObject();
			}
		}
		else if (returnBehaviour == ReturnBehaviour.SelectPushObject)
		{
			SelectPushObject();
		}
	}
	
	/*
	 * Called when a screen is popped.
	 */
	private void ScreenPopped()
	{
		UICamera.onSelect -= SelectionChanged;
		
		if (blockSelectionOfUnderlyingScreens)
		{
			List<UIScreen> screenStack = ScreenManager.Instance.GetScreenStack();
			
			// Unlike ScreenPushed, this starts at index 0 and enables screens down to and
			// including the first one that blocks its own underlying screens.
			for (int i=0; i < screenStack.Count; i++)
			{
				UIScreenKeyNavigation keyNav = screenStack[i].GetComponent<UIScreenKeyNavigation>();
				
				if (keyNav != null)
				{
					keyNav.RefreshChildComponents();
					
					foreach (UIKeyNavigation keyNavigation in keyNav.keyNavigations)
					{
						keyNavigation.enabled = true;
					}
					
					foreach (UIKeyBinding keyBinding in keyNav.keyBindings)
					{
						keyBinding.enabled = true;
					}
					
					if (keyNav.blockSelectionOfUnderlyingScreens)
					{
						break;
					}
				}
			}
		}
	}
	
	private void SelectionChanged(GameObject selected, bool isSelected)
	{
		if (!isSelected)
		{
			return;
		}
		
		if (selected != null)
		{
			// Only selections whose nearest UIScreenKeyNavigation ancestor is this component are
			// remembered; selections on other screens, including nested ones, leave lastSelected
			// unchanged.
			if (selected.GetComponentInParent<UIScreenKeyNavigation>() == this)
			{
				lastSelected = selected;
			}
		}
	}
	
	/// <summary>
	/// Tries three sources in order: selectOnPush if active, then the first active UIKeyNavigation
	/// under each selectFirstChildOf object in array order, then the first active
	/// selectOnPushBackups entry. If none qualifies, the current selection stays as it is.
	/// </summary>
	public void SelectPushObject()
	{
		// Select Controller Scheme
		
		if (selectOnPush != null && selectOnPush.gameObject.activeInHierarchy)
		{
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
			UICamera.selectedObject = selectOnPush.gameObject;
		}
		else
		{
			if (selectFirstChildOf != null)
			{
				foreach(GameObject parentObject in selectFirstChildOf)
				{
					UIKeyNavigation[] keyNavigations = parentObject.GetComponentsInChildren<UIKeyNavigation>();
					
					foreach(UIKeyNavigation keyNav in keyNavigations)
					{
						if(keyNav.gameObject.activeInHierarchy)
						{
							UICamera.currentScheme = UICamera.ControlScheme.Controller;
							UICamera.selectedObject = keyNav.gameObject;
							return;
						}
					}
				}
			}
			
			if (selectOnPushBackups != null && selectOnPushBackups.Length > 0)
			{
				for (int i=0; i < selectOnPushBackups.Length; i++)
				{
					if (selectOnPushBackups[i] != null && selectOnPushBackups[i].gameObject.activeInHierarchy)
					{
						UICamera.currentScheme = UICamera.ControlScheme.Controller;
						UICamera.selectedObject = selectOnPushBackups[i].gameObject;
						return;
					}
				}
			}
		}
	}
	
	public void RefreshChildComponents()
	{
		if (keyNavigations == null)
		{
			keyNavigations = new List<UIKeyNavigation>();
		}
		else
		{
			keyNavigations.Clear();
		}
		
		// Passing true includes inactive children, so objects that are hidden now are still
		// disabled and enabled along with the screen.
		keyNavigations.AddRange(GetComponentsInChildren<UIKeyNavigation>(true));
		
		if (keyBindings == null)
		{
			keyBindings = new List<UIKeyBinding>();
		}
		else
		{
			keyBindings.Clear();
		}
		
		keyBindings.AddRange(GetComponentsInChildren<UIKeyBinding>(true));
	}
}
