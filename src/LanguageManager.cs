/*
 * Builds the language drop-down and persists the player's choice. Awake publishes the instance.
 * Start fills the popup with the enabled languages as LanguageText names and restores a saved
 * choice from PlayerPrefs. OnSelectionChange saves the new choice, notifies the codex manager when
 * one exists, and switches the localization manager.
 */
using System;
using UnityEngine;

public class LanguageManager : MonoBehaviour 
{	
	public UIPopupList PopupList;
	
	public static LanguageManager Instance { get { return instance; } }
	private static LanguageManager instance = null;
	
	public bool English = true;
	public bool French = true;
	public bool Italian = true;
	public bool German = true;
	public bool Spanish = true;  
	public bool Russian = false;
	public bool Japanese = false;  
	public bool Korean = false;  
	public bool SimplifiedChinese = false;
	public bool TraditionalChinese = false;
	public bool Hindi = false;
	public bool Portuguese = false;
	
	void Awake()
	{
		// Whichever instance woke last is the one Instance returns.
		instance = this;
	}
	
	void Start () 
	{
		if(PopupList != null)
		{	
			// Items are rebuilt from the flags below in a fixed order, with Traditional Chinese
			// added last regardless of where its field is declared.
			PopupList.items.Clear();
			
			if(English)
				AddLanguageChild(TalviNia.LanguageText.English);
			if(French)
				AddLanguageChild(TalviNia.LanguageText.Français);
			if(Italian)
				AddLanguageChild(TalviNia.LanguageText.Italiano);
			if(German)
				AddLanguageChild(TalviNia.LanguageText.Deutsch);
			if(Spanish)
				AddLanguageChild(TalviNia.LanguageText.Español);
			if(Russian)
				AddLanguageChild(TalviNia.LanguageText.Pусский);
			if(Japanese)
				AddLanguageChild(TalviNia.LanguageText.日本語);
			if(Korean)
				AddLanguageChild(TalviNia.LanguageText.한국어);
			if(SimplifiedChinese)
				AddLanguageChild(TalviNia.LanguageText.简体中文);
			if(Hindi)
				AddLanguageChild(TalviNia.LanguageText.Hindi);
			if(Portuguese)
				AddLanguageChild(TalviNia.LanguageText.Português);
			if (TraditionalChinese)
				AddLanguageChild(TalviNia.LanguageText.正體中文);
			
			// Check if we have played before and saved a selection...
			if(PlayerPrefs.HasKey("languageCode"))
			{	
				// The stored number is cast to LanguageCode and straight on to LanguageText, so
				// both enums must share numeric values for the selection name to match.
				TalviNia.LanguageCode lCode = (TalviNia.LanguageCode)PlayerPrefs.GetInt("languageCode");
				TalviNia.LanguageText lText = (TalviNia.LanguageText)lCode;
				PopupList.selection = lText.ToString();
			}
		}
		else
		{
			GARLETORDebug.LogError("No LanguageList DropDownMenu found!");
		}
	}
	
	private void AddLanguageChild(TalviNia.LanguageText lt)
	{
		PopupList.items.Add(lt.ToString());	
	}
	
	public void OnSelectionChange(string selection)
	{
		// The selection must be a LanguageText name, as AddLanguageChild produces; any other
		// string makes Enum.Parse throw.
		TalviNia.LanguageText lt = (TalviNia.LanguageText)Enum.Parse(typeof(TalviNia.LanguageText), selection);
		
		// Stored as the LanguageText number and later read back as a LanguageCode, the same value
		// cast both ways.
		PlayerPrefs.SetInt("languageCode", (int)lt);
		PlayerPrefs.Save();
		
		if(CodexManager.Instance != null) CodexManager.Instance.LanguageHasChanged();
		TalviNia.LocManager.Instance.SelectLanguage((TalviNia.LanguageCode)lt);
	}
}
