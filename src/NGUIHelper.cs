/*
 * A base MonoBehaviour that, in Start, indexes every object tagged "Hud" by name. Subclasses then
 * set sprites, plain text or localised text on those elements by name. The static
 * NGUIHelperFunctions makes the component changes and can be called without an instance.
 * Subclasses that override Start must call the base version before using the setters, or every
 * lookup misses.
 */
using System.Collections.Generic;
using UnityEngine;

public class NGUIHelper : MonoBehaviour
{
	public enum TextCaseFormat
	{
		Normal,
		Upper,
		Lower,
	}
	
	/// <summary>
	/// Keyed by the object name from UnityObjectNameCache, so names must be unique among Hud-tagged
	/// objects.
	/// </summary>
	protected Dictionary<string, GameObject> m_UIElements = new Dictionary<string, GameObject>();

	public virtual void Start()
	{
		GameObject[] hudElements = GameObject.FindGameObjectsWithTag("Hud");
		foreach(GameObject hudElement in hudElements)
		{
			// A duplicate is logged and the first one added is kept, so later objects with the
			// same name cannot be reached through these helpers.
			if(m_UIElements.ContainsKey(UnityObjectNameCache.GetName(hudElement)))
			{
				GARLETORDebug.LogError("<!> " + UnityObjectNameCache.GetName(hudElement) + " already exists in the UIElements dictionary");
			}
			else
			{
				m_UIElements.Add(UnityObjectNameCache.GetName(hudElement), hudElement);
			}
		}
	}
	
	/// <summary>
	/// Logs and returns null for an unknown id, so callers must check the result before using it.
	/// </summary>
	protected GameObject GetElement(string elementId)
	{
		GameObject retVal = null;
		if(m_UIElements.ContainsKey(elementId))
		{
			retVal = m_UIElements[elementId];
		}
		else
		{
			GARLETORDebug.LogError("<!> " + elementId + " doesn't exist in the UIElements dictionary");
		}
		return retVal;
	}
	
	protected void SetImage(string elementID, string spriteName)
	{
		GameObject uiElement = null;
		// TryGetValue leaves uiElement null on a miss, which routes the call to the error log.
		m_UIElements.TryGetValue(elementID, out uiElement);
		if(uiElement != null)
		{
			// Expects a UISlicedSprite on the element; if there is none, null is passed on and
			// SetImage does nothing.
			NGUIHelperFunctions.SetImage(uiElement.GetComponent<UISlicedSprite>(), spriteName);
		}
		else
		{
			ErrorMissingUIElement(elementID);
		}
	}
	
	protected void SetText(string elementID, string text)
	{
		GameObject uiElement = null;
		m_UIElements.TryGetValue(elementID, out uiElement);
		if(uiElement != null)
		{
			NGUIHelperFunctions.SetLabelText(uiElement.GetComponent<UILabel>(), text);
		}
		else
		{
			ErrorMissingUIElement(elementID);
		}
	}
	
	protected void SetTextLocID(string elementID, string locID, TextCaseFormat format = TextCaseFormat.Normal, string additionalSymbols = "")
	{
		// The id is checked here and again in SetLabelLocID, so an empty id is logged before any
		// lookup happens.
		if(string.IsNullOrEmpty (locID))
		{
			GARLETORDebug.LogError("<!> Trying to set a label with an empty locID");
			return;
		}

		GameObject uiElement = null;
		m_UIElements.TryGetValue(elementID, out uiElement);
		if(uiElement != null)
		{
			NGUIHelperFunctions.SetLabelLocID(uiElement.GetComponent<UILabel>(), locID, format, additionalSymbols);
		}
		else
		{
			ErrorMissingUIElement(elementID);
		}
	}
	
	private void ErrorMissingUIElement(string elementName)
	{
		GARLETORDebug.LogError("<!> Could not find UI element : " + elementName);
	}
}


// Static class so we can have some helper functions that don't need to be tacked to a gameobject
// could be used safely from editor scripts as well
public static class NGUIHelperFunctions
{
	public static void SetImage(UISprite slicedSprite, string spriteName)
	{
		// An empty sprite name hides the sprite instead of setting it. A null sprite is ignored
		// without logging, unlike the label setters.
		if(slicedSprite != null && string.IsNullOrEmpty(spriteName))
		{
			slicedSprite.enabled = false;
		}
		else if(slicedSprite != null)
		{
			slicedSprite.enabled = true;
			slicedSprite.spriteName = spriteName;
		}
	}
	
	public static void SetLabelText(UILabel label, string text)
	{
		if(label != null)
		{
			label.text = text;
		}
		else
		{
			GARLETORDebug.LogError("<!> Label is null");
		}
	}
	
	public static void SetLabelLocID(UILabel label, string locID, NGUIHelper.TextCaseFormat format = NGUIHelper.TextCaseFormat.Normal, string additionalSymbols = "")
	{
		if(string.IsNullOrEmpty(locID))
		{
			GARLETORDebug.LogError("<!> Trying to set a label with an empty locID");
			return;
		}

		if(label != null)
		{
			// The case is changed after translation and the extra symbols are appended unchanged.
			// For example, "Score" with Upper and ":" gives "SCORE:".
			string localisedText = TalviNia.LocManager.Instance.GetLocString(locID);
			switch(format)
			{
			case NGUIHelper.TextCaseFormat.Lower:
				localisedText = localisedText.ToLower();
				break;
			case NGUIHelper.TextCaseFormat.Upper:
				localisedText = localisedText.ToUpper();
				break;
			}
			
			label.text = localisedText + additionalSymbols;
		}
		else
		{
			GARLETORDebug.LogError("<!> Label is null");
		}
	}
}
