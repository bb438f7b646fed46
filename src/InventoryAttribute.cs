/*
 * Shows an icon with a number and colours the number by how it compares with a reference value.
 */
using UnityEngine;
using TalviNia.Tags;

public class InventoryAttribute : MonoBehaviour
{
    public Color positiveColor;
    public Color neutralColor;
    public Color negativeColor;

    [RagTag("Icon")]
    public UISprite _icon;

    [RagTag("Value")]
    public UILabel _value;

    /// <summary>
    /// Resets the colour to neutral, so a value first shown through Setup never looks like a gain
    /// or loss.
    /// </summary>
    public void Setup(string iconName, float value)
    {
        _icon.spriteName = iconName;
        _value.color = neutralColor;
        _value.text = Rules.RulesManager.Instance().callbacks.GetDisplayNumber(value);
    }

    /// <summary>
    /// For value 12 against 10 the colour is positive, for 8 it is negative, and for 10 it is
    /// neutral.
    /// </summary>
    public void UpdateValue(float value, float compareValue)
    {
        if (value > compareValue)
        {
            _value.color = positiveColor;
        }
        else if (value < compareValue)
        {
            _value.color = negativeColor;
        }
        else
        {
            _value.color = neutralColor;
        }
        _value.text = Rules.RulesManager.Instance().callbacks.GetDisplayNumber(value);
    }
}
