using UnityEngine;

// Can optionally be attached to a label to localise its text.
public class LocaliseLabelNGUIHelpers : MonoBehaviour
{
	public enum TextCaseFormat
	   {
		   Normal,
		   Upper,
		   Lower
	   }
	
	public UILabel parentLabel;
	
	public TextCaseFormat textFormat = LocaliseLabelNGUIHelpers.TextCaseFormat.Normal;
	
	public string locID = string.Empty;
	
	public string additionalEndSymbols = string.Empty;
	
	// Use this for initialization
	void Start ()
	{
		// With no locID set, Start neither translates the label nor registers it for updates. The
		// empty-locID branch in DoLocaliseLabel runs only when it is called directly.
		if (string.IsNullOrEmpty(locID))
		{
			string objectPath = GetObjectPathName();
			return;
		}
	
		// We cannot register just this function as a delegate
		// as then we would not be able to unregister it (calling a different instance of the class
		// would have different results)
		DoLocaliseLabel();
		// Register for updates
		if(TalviNia.LocManager.Exists)
			TalviNia.LocManager.RegisterOnUpdateDelegate(DoLocaliseLabel);
		else
		{
			GARLETORDebug.LogError("LocaliseLabel: Tried to register a label for updates when the loc manager does not exist");
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// Deregisters so the loc manager stops calling into a destroyed label. This is skipped when
	/// the manager is already gone.
	/// </summary>
	void OnDestroy()
	{
		// We can stil have left over delegates lying around if the loc manager is destroyed first
		if(TalviNia.LocManager.Exists)
			TalviNia.LocManager.DeregisterOnUpdateDelegate(DoLocaliseLabel);
	}
	
	/// <summary>
	/// Writes the translation of locID into parentLabel. The same method is the update callback, so
	/// it must stay safe to call repeatedly.
	/// </summary>
	public void DoLocaliseLabel()
	{
		// Falls back to a UILabel on this object and caches it.
		if(parentLabel == null)
		{
			// Get a UILabel component attached to the object
			parentLabel = this.gameObject.GetComponent<UILabel>();
		}
		
		if(parentLabel == null)
		{
			GARLETORDebug.LogError(UnityObjectNameCache.GetName(this.gameObject) + " has no UILabel but has a LocaliseLabel script");
			return;
		}
		
		// Use a copy of the original English label as an id if there is none provided
		if(string.IsNullOrEmpty(locID))
		{
			locID = parentLabel.text;
			
			string englishValue = parentLabel.text;
		
			// We should strip off any markers for sprites ('/xxxxx') which are designers usings to flag the game
			// where a character needs to be replaced with sprite art.
			int iLastIndexOfMarker = parentLabel.text.LastIndexOf("/");
		
			// Text after the last '/' becomes the English value while locID keeps the full text:
			// "a/Start" registers "Start" under "a/Start". Text with no '/', or ending in '/',
			// uses the scene path from GetObjectPathName as locID.
			if(iLastIndexOfMarker >= 0 &&
			   (iLastIndexOfMarker+1) < parentLabel.text.Length)
			{
				int iFirstCharAfterMarker = iLastIndexOfMarker + 1;
				string actualText = parentLabel.text.Substring(iFirstCharAfterMarker, 
														   parentLabel.text.Length - iFirstCharAfterMarker);
				englishValue = actualText;
			}
			else
			{
				locID = GetObjectPathName();
			}
			
			
			// Some things are not set in the awake and if we don't check this section could be reached to register
			// something already registered. Registering something already in will cause it to clear it completely.
			if(TalviNia.LocManager.Exists && !TalviNia.LocManager.Instance.IsRegistered(locID))
				TalviNia.LocManager.Instance.RegisterEnglish(locID, englishValue);
		}
		
		
		// If we have a valid id, translate it.
		if(locID != string.Empty)
		{
			// Config can return null pretty early on (before loading 0. splash), so
			// check for that.
			string translatedText = null;
			
			if(TalviNia.LocManager.Exists)
				translatedText = TalviNia.LocManager.Instance.GetLocString(locID);
			else
			{
				GARLETORDebug.LogError("LocaliseLabel: Tried to localise label when the loc manager does not exist");
			}
			
			// A missing translation shows the locID itself.
			if(translatedText == null)
				translatedText = locID;
			
			// Case is changed before additionalEndSymbols is appended, so the symbols keep their
			// own case.
			switch(textFormat)
			{
				case TextCaseFormat.Upper:
					translatedText = translatedText.ToUpper();
					break;
				case TextCaseFormat.Lower:
					translatedText = translatedText.ToLower();
					break;
			}
			
			translatedText += additionalEndSymbols;
			
			// An empty result leaves the existing label text in place.
			if(!string.IsNullOrEmpty(translatedText) && !translatedText.Equals(parentLabel.text))
			{
				parentLabel.text = translatedText;
			}
		}
	}
	
	// This does a slightly costly look back up the hierarchy to return the scene path name.
	private string GetObjectPathName()
	{
		// Builds "scene/ancestors/object/labelText", stopping below the UIRoot. Scene "menu" with
		// Panel > Title and text "Play" gives "menu/Panel/Title/Play". Without a label the last
		// segment is " ".
		string fullName = (parentLabel != null) ? parentLabel.text : " ";
		
		GameObject currentObject = this.gameObject;
	
		while(currentObject != null)
		{
			fullName = UnityObjectNameCache.GetName(currentObject) +"/"+ fullName;
			
			if(currentObject.transform != null && currentObject.transform.parent != null)
			{
				currentObject = currentObject.transform.parent.gameObject;
				
				if(currentObject.GetComponent<UIRoot>() != null)
				{
					currentObject = null;
				}
			}
			else
			{
				currentObject = null;
			}
		}
		fullName = Application.loadedLevelName +"/"+ fullName;
		
		
		return fullName;
	}
	
}
