/*
 * Holds serializable data describing a popup, which can be shown at once or turned into a
 * PopupInfo for later use. Both paths resolve the localized title, description and extra info, and
 * let caller-supplied strings override each one. They pass all of this object's display fields and
 * the optional callbacks into the PopupInfo. Execute also pushes a screen named by popupType
 * through ScreenManager and hands it that info.
 */
using System.Xml.Serialization;

namespace Rules
{
	public class PopupDesc : NamedResource
	{
		public PopupDesc ()
		{
		}
		
		public TalviNia.LocString locTitle;
		public TalviNia.LocString locDescription;
		public TalviNia.LocString locExtraInfo;
		public string popupType = "PopupName";
		public string icon;
		/// <summary>
		/// lineWidth, pageLength and lifetime default to -1 and, like the other display fields, are
		/// passed to PopupInfo unchanged.
		/// </summary>
		public int lineWidth = -1;
		public int pageLength = -1;
		public bool typeText;
		public bool trackHistory;
		public string background = string.Empty;
		public bool isOverlay;
		public float lifetime = -1;
		public float delaytime;
		public string sfxName = string.Empty;
		public TalviNia.PopupInfo.ButtonsEnabled buttons = TalviNia.PopupInfo.ButtonsEnabled.OK_CANCEL;

		public delegate void OnPopupOkClickDelegate (TalviNia.PopupInfo popupInfo);
		public delegate void OnPopupCancelClickDelegate (TalviNia.PopupInfo popupInfo);
		public delegate void OnPopupCloseClickDelegate(TalviNia.PopupInfo popupInfo);

		//this is for special cases where we need to execute text that is not in the loc system.
		public TalviNia.Popup Execute(string specialName = null, string specialDesc = null, string specialExtraInfo = null, string header = null, OnPopupOkClickDelegate onPopupOk = null, OnPopupCancelClickDelegate onPopupCancel = null, OnPopupCloseClickDelegate onPopupClose = null)
		{
			// key stays empty when there is no locTitle and is the title's loc id otherwise. It
			// becomes the marker "DYNAMICALLY GENERATED TEXT" whenever specialName is given,
			// because the title then does not come from the loc system.
			string key = string.Empty;
			string TitleText = string.Empty;
			if (locTitle != null)
			{
				TitleText = TalviNia.LocManager.Instance.GetLocString(locTitle.id);
				key = locTitle.id;
			}
			if (specialName != null)
			{
				TitleText = specialName;
				key = "DYNAMICALLY GENERATED TEXT";
			}
			
			string DescText = string.Empty;
			if (locDescription != null)
			{
				DescText = TalviNia.LocManager.Instance.GetLocString(locDescription.id);
			}
			// A non-null special string replaces the localized text even when it is empty; only
			// null keeps the localized value.
			if (specialDesc != null)
			{
				DescText = specialDesc;
			}
			
			string ExtraInfo = string.Empty;
			if (locExtraInfo != null)
			{
				ExtraInfo = TalviNia.LocManager.Instance.GetLocString(locExtraInfo.id);
			}
			if (specialExtraInfo != null)
			{
				ExtraInfo = specialExtraInfo;
			}			
			
			TalviNia.PopupInfo popupInfo = new TalviNia.PopupInfo(popupType, TitleText, DescText, ExtraInfo, lineWidth, pageLength, typeText, trackHistory, isOverlay, lifetime, delaytime, sfxName, key, buttons, icon, this, onPopupOk, onPopupCancel, onPopupClose, -1.0f, header);
			// The screen is pushed first and then given the info, so the returned popup already
			// carries the title, text and callbacks.
			TalviNia.Popup popup = ScreenManager.Instance.PushScreen(popupType, null) as TalviNia.Popup;
			popup.SetPopupInfo(popupInfo);
			return (popup);
		}

		/// <summary>
		/// Resolves text the same way as Execute but returns the PopupInfo without showing
		/// anything. header is the last parameter here but the fourth in Execute, so positional
		/// calls are not interchangeable.
		/// </summary>
		public TalviNia.PopupInfo MakePopupInfo(string specialName = null, string specialDesc = null, string specialExtraInfo = null, OnPopupOkClickDelegate onPopupOk = null, OnPopupCancelClickDelegate onPopupCancel = null, OnPopupCloseClickDelegate onPopupClose = null, string header = null)
		{
			string key = string.Empty;
			string TitleText = string.Empty;
			if (locTitle != null)
			{
				TitleText = TalviNia.LocManager.Instance.GetLocString(locTitle.id);
				key = locTitle.id;
			}
			if (specialName != null)
			{
				TitleText = specialName;
				key = "DYNAMICALLY GENERATED TEXT";
			}
			string DescText = string.Empty;
			if (locDescription != null)
			{
				DescText = TalviNia.LocManager.Instance.GetLocString(locDescription.id);
			}
			if (specialDesc != null)
			{
				DescText = specialDesc;
			}
			string ExtraInfo = string.Empty;
			if (locExtraInfo != null)
			{
				ExtraInfo = TalviNia.LocManager.Instance.GetLocString(locExtraInfo.id);
			}
			if (specialExtraInfo != null)
			{
				ExtraInfo = specialExtraInfo;
			}
			TalviNia.PopupInfo popupInfo = new TalviNia.PopupInfo(popupType, TitleText, DescText, ExtraInfo, lineWidth, pageLength, typeText, trackHistory, isOverlay, lifetime, delaytime, sfxName, key, buttons, icon, this, onPopupOk, onPopupCancel, onPopupClose, -1.0f, header);
			return (popupInfo);
		}

		[XmlElement ("rules")]
		public EventRules rulesList = new EventRules();
	}
}
