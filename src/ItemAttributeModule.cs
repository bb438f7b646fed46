/*
 * Shows an item attribute in one of two layouts: an icon beside a label, or a plain label on its
 * own. Each SetAttribute overload first hides the other layout's objects and then shows its own.
 * Both overloads wrap the text in the tuning data's default attribute color.
 */
using Rules;
using UnityEngine;

public class ItemAttributeModule : MonoBehaviour
{
	public UILabel attributeLabel;
	public UILabel attributeWithIconLabel;
	public UISprite iconSprite;

	/// <summary>
	/// Icon layout. Any of the three references may be null, and a null reference is skipped.
	/// </summary>
	public void SetAttribute(string text, AttributeDisplay attribute)
	{
		if (attributeLabel != null)
		{
			attributeLabel.gameObject.SetActive(false);
		}
		if (iconSprite != null)
		{
			iconSprite.gameObject.SetActive(true);
			WargearIconHelper.SetIcon(iconSprite, attribute.icon);
		}
		if (attributeWithIconLabel != null)
		{
			attributeWithIconLabel.gameObject.SetActive(true);
			// In NGUI markup, [color] opens the color and [-] closes it, so only this text is
			// tinted.
			attributeWithIconLabel.text = string.Format("[{0}]{1}[-]", GameTuningData.Get().defaultAttributeTextColor, text);
		}
	}

	public void SetAttribute(string text)
	{
		if (attributeWithIconLabel != null)
		{
			attributeWithIconLabel.gameObject.SetActive(false);
		}
		if (iconSprite != null)
		{
			iconSprite.gameObject.SetActive(false);
		}
		if (attributeLabel != null)
		{
			attributeLabel.gameObject.SetActive(true);
			attributeLabel.text = string.Format("[{0}]{1}[-]", GameTuningData.Get().defaultAttributeTextColor, text);
		}
	}
}
