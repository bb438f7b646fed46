using UnityEngine;

/*
 * REQUIRES A UIINPUT COMPONENT on the same Game Object
 * 
 * This script has two pieces of logic.
 * 
 * 1. If we are using a controller and we submit in the input field, then we select the object we
 * want next.
 * 
 * 2. If we are using a controller and we are done selecting this input field, we select the object
 * that is suppost to be next (because the input field will reset the selection to null).
 */
[RequireComponent(typeof(UIInput))]
public class UISelectOnSubmit : MonoBehaviour 
{
	public GameObject selectOnSubmit;
	public GameObject selectOnCancel;
	
	/// <summary>
	/// Set once submit or cancel has scheduled a selection, so the deselect that follows a submit
	/// does not also jump to selectOnCancel.
	/// </summary>
	private bool handledSelection;
	
	void Awake()
	{
		UIInput input = GetComponent<UIInput>();
		
		EventDelegate.Add(input.onSubmit, OnSubmit);
	}
	
	void OnDestroy()
	{
		UIInput input = GetComponent<UIInput>();
		
		if (input != null)
		{
			EventDelegate.Remove(input.onSubmit, OnSubmit);
		}
	}
	
	private void OnSelect(bool selected)
	{
		if (selected)
		{
			// Each new selection of the field clears the flag.
			handledSelection = false;
		}
		else
		{
			if (!handledSelection && selectOnCancel != null && UICamera.currentScheme == UICamera.ControlScheme.Controller)
			{
				handledSelection = true;
				
				// Delayed one frame so that this lands after UIInput has cleared the selection;
				// setting it now would be overwritten.
				StartCoroutine(Coroutines.DelayOneFrame(
				delegate()
				{
					UICamera.currentScheme = UICamera.ControlScheme.Controller;
					UICamera.selectedObject = selectOnCancel;
				}
				));
			}
		}
	}
	
	private void OnSubmit()
	{
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
		{
			handledSelection = true;
			
			StartCoroutine(Coroutines.DelayOneFrame(
			delegate()
			{
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject = selectOnSubmit;
			}
			));
		}
	}
}
