/*
 * Holds the settings for one popup (texts, sizing, timing, sound, buttons, icon, definition, scale
 * and click callbacks) as public fields. They are filled either by the positional constructor,
 * which copies each argument as given, or by the Hashtable constructor, which reads each field
 * under its matching pi_ key and falls back to a default when the key is absent. The key constants
 * let callers build that table without repeating string literals. Click callbacks can be supplied
 * only through the positional constructor.
 */
using System.Collections;
using Rules;
using UnityEngine;

namespace TalviNia
{
    public class PopupInfo
    {
        public const string POPUPINFO_HEADER = "pi_header";
        public const string POPUPINFO_NAME = "pi_name";
        public const string POPUPINFO_TITLE = "pi_title";
        public const string POPUPINFO_DESCRIPTION = "pi_description";
        public const string POPUPINFO_EXTRAINFO = "pi_extraInfo";
        public const string POPUPINFO_LOC_ID = "pi_locTitleId";
        public const string POPUPINFO_WIDTH = "pi_width";
        public const string POPUPINFO_PAGELENGTH = "pi_pageLength";
        public const string POPUPINFO_TYPETEXT = "pi_typeText";
        public const string POPUPINFO_TRACK_HISTORY = "pi_trackHistory";
        public const string POPUPINFO_IS_OVERLAY = "pi_isOverlay";
        public const string POPUPINFO_LIFETIME = "pi_lifetime";
        public const string POPUPINFO_DELAY_TIME = "pi_delay";
        public const string POPUPINFO_SFX_NAME = "pi_sfxName";
        public const string POPUPINFO_ENABLED_BUTTONS = "pi_enabledButtons";
        public const string POPUPINFO_ICON = "pi_icon";
        public const string POPUPINFO_POPUP_DEF = "pi_popupDefinition";
        public const string POPUPINFO_SCALE = "pi_scale";

        /// <summary>
        /// Button choices stored in enabledButtons; NONE is what a table-built popup gets when the
        /// pi_enabledButtons key is absent.
        /// </summary>
        public enum ButtonsEnabled
        {
            NONE = 0x0,
            OK_CANCEL = 0x1,
            CLOSE = 0x2
        }

        public string header;
        public string name;

        public string title;

        public string description;

        public string extraInfo;

        public string locTitleId;

        public int width;

        public int pageLength;

        public bool typeText;

        public bool trackHistory;

        public bool isOverlay;

        public float lifetime;

        public float delaytime;

        public string sfxName;

        public ButtonsEnabled enabledButtons;

        public string icon;

        public Rules.PopupDesc popupDefinition = null;

        public float scale;

        /// <summary>
        /// Only the positional constructor assigns the three callbacks; the Hashtable constructor
        /// never touches them, so a table-built popup keeps all three null.
        /// </summary>
        public Rules.PopupDesc.OnPopupOkClickDelegate onPopupOk = null;

        public Rules.PopupDesc.OnPopupCancelClickDelegate onPopupCancel = null;

        public Rules.PopupDesc.OnPopupCloseClickDelegate onPopupClose = null;

        /// <summary>
        /// Copies every argument into its field unchanged, with no checks. Unlike the Hashtable
        /// path, the optional header and icon default to null rather than string.Empty, and width,
        /// pageLength and lifetime have no fallback values.
        /// </summary>
        public PopupInfo(string name, string title, string description, string extraInfo, int width, int pageLength, bool typeText, bool trackHistory, bool isOverlay, float lifetime, float delaytime, string sfxName, string locId, ButtonsEnabled buttons,
            string icon = null, Rules.PopupDesc popupDef = null, Rules.PopupDesc.OnPopupOkClickDelegate onOk = null, Rules.PopupDesc.OnPopupCancelClickDelegate onCancel = null, Rules.PopupDesc.OnPopupCloseClickDelegate onClose = null, 
            float scale = -1f, string header = null)
        {
            this.header = header;
            this.name = name;
            this.title = title;
            this.description = description;
            this.extraInfo = extraInfo;
            this.width = width;
            this.pageLength = pageLength;
            this.typeText = typeText;
            this.trackHistory = trackHistory;
            this.isOverlay = isOverlay;
            this.lifetime = lifetime;
            this.delaytime = delaytime;
            this.sfxName = sfxName;
            this.locTitleId = locId;
            this.enabledButtons = buttons;
            this.icon = icon;
            this.popupDefinition = popupDef;
            this.onPopupOk = onOk;
            this.onPopupCancel = onCancel;
            this.onPopupClose = onClose;
            this.scale = scale;
        }

        public PopupInfo(Hashtable data)
        {
            // When data is null none of the reads below run, so every field keeps its language
            // default: strings null, numbers 0, flags false, enabledButtons NONE; in particular
            // scale stays 0 instead of -1 and lifetime 0 instead of 1.
            if (data != null)
            {
                if (data.ContainsKey(POPUPINFO_HEADER))
                {
                    // String entries are read with 'as', so a stored value of another type becomes
                    // null instead of throwing, while a missing key gives string.Empty.
                    header = data[POPUPINFO_HEADER] as string;
                }
                else
                {
                    header = string.Empty;
                }
                
                if (data.ContainsKey(POPUPINFO_NAME))
                {
                    name = data[POPUPINFO_NAME] as string;
                }
                else
                {
                    name = string.Empty;
                }
                if (data.ContainsKey(POPUPINFO_TITLE))
                {
                    title = data[POPUPINFO_TITLE] as string;
                }
                else
                {
                    title = string.Empty;
                }
                if (data.ContainsKey(POPUPINFO_DESCRIPTION))
                {
                    description = data[POPUPINFO_DESCRIPTION] as string;
                }
                else
                {
                    description = string.Empty;
                }
                if (data.ContainsKey(POPUPINFO_EXTRAINFO))
                {
                    extraInfo = data[POPUPINFO_EXTRAINFO] as string;
                }
                else
                {
                    extraInfo = string.Empty;
                }
                if (data.ContainsKey(POPUPINFO_LOC_ID))
                {
                    locTitleId = data[POPUPINFO_LOC_ID] as string;
                }
                else
                {
                    locTitleId = string.Empty;
                }
                if (data.ContainsKey(POPUPINFO_WIDTH))
                {
                    // Numeric and bool entries are unboxed with casts, which require the exact
                    // boxed type: for example a boxed long under pi_width, or a boxed double under
                    // pi_lifetime, throws InvalidCastException. A missing width or pageLength
                    // becomes -1.
                    width = (int)data[POPUPINFO_WIDTH];
                }
                else
                {
                    width = -1;
                }
                if (data.ContainsKey(POPUPINFO_PAGELENGTH))
                {
                    pageLength = (int)data[POPUPINFO_PAGELENGTH];
                }
                else
                {
                    pageLength = -1;
                }
                if (data.ContainsKey(POPUPINFO_TYPETEXT))
                {
                    typeText = (bool)data[POPUPINFO_TYPETEXT];
                }
                else
                {
                    typeText = false;
                }
                if (data.ContainsKey(POPUPINFO_TRACK_HISTORY))
                {
                    trackHistory = (bool)data[POPUPINFO_TRACK_HISTORY];
                }
                else
                {
                    trackHistory = false;
                }
                if (data.ContainsKey(POPUPINFO_IS_OVERLAY))
                {
                    isOverlay = (bool)data[POPUPINFO_IS_OVERLAY];
                }
                else
                {
                    isOverlay = false;
                }
                if (data.ContainsKey(POPUPINFO_LIFETIME))
                {
                    // Without a pi_lifetime entry the lifetime falls back to 1, whereas a missing
                    // pi_delay gives 0.
                    lifetime = (float)data[POPUPINFO_LIFETIME];
                }
                else
                {
                    lifetime = 1f;
                }
                if (data.ContainsKey(POPUPINFO_DELAY_TIME))
                {
                    delaytime = (float)data[POPUPINFO_DELAY_TIME];
                }
                else
                {
                    delaytime = 0f;
                }
                if (data.ContainsKey(POPUPINFO_SFX_NAME))
                {
                    sfxName = data[POPUPINFO_SFX_NAME] as string;
                }
                else
                {
                    sfxName = string.Empty;
                }
                if (data.ContainsKey(POPUPINFO_ENABLED_BUTTONS))
                {
                    // Accepts a boxed ButtonsEnabled or a boxed int, because unboxing to an enum
                    // also allows its underlying type; any other type throws.
                    enabledButtons = (ButtonsEnabled)data[POPUPINFO_ENABLED_BUTTONS];
                }
                else
                {
                    enabledButtons = ButtonsEnabled.NONE;
                }
                if (data.ContainsKey(POPUPINFO_ICON))
                {
                    icon = data[POPUPINFO_ICON] as string;
                }
                else
                {
                    icon = string.Empty;
                }
                if (data.ContainsKey(POPUPINFO_POPUP_DEF))
                {
                    // A stored value that is not a PopupDesc becomes null through 'as', the same
                    // result as a missing key.
                    popupDefinition = data[POPUPINFO_POPUP_DEF] as Rules.PopupDesc;
                }
                else
                {
                    popupDefinition = null;
                }
                if (data.ContainsKey(POPUPINFO_SCALE))
                {
                    // The -1 fallback matches the default of the positional constructor's scale
                    // parameter.
                    scale = (float)data[POPUPINFO_SCALE];
                }
                else
                {
                    scale = -1f;
                }
            }
        }
    }
}
