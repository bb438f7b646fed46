/*
 * A UIScreen subclass that declares no members of its own.
 */
using UnityEngine;

public class PrivacySettingMessagePopup : UIScreen
{
}
