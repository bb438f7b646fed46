/*
 * Tints every listed sprite with the active character's icon colour, which is found in the rules
 * by character name. Start converts the colour with a shared helper, while UpdateColor parses the
 * hex string itself.
 */
using System;
using UnityEngine;
using Rules;
using Utilities;

public class ChapterColor : MonoBehaviour
{
    [SerializeField] 
    UISprite[] m_sprites;

    void Start()
    {
        Rules.Object chapter = RulesManager.Instance().GetByName<Rules.Object>( CarnageOnlineManager.Instance.Client.ActiveCharacterName, true );

        Color color = Utilities.StringParseHelper.ConvertToColor(chapter.icon.color);
        foreach( UISprite sprite in m_sprites )
        {
            sprite.color = color;
        }
    }

    public void UpdateColor()
    {
        Rules.Object chapter = RulesManager.Instance().GetByName<Rules.Object>( CarnageOnlineManager.Instance.Client.ActiveCharacterName, true );
        
        string cleanString = chapter.icon.color.Replace("0x", String.Empty).TrimStart('0');
        
        UInt32 hex = UInt32.Parse(cleanString, System.Globalization.NumberStyles.HexNumber);
        // For "FF8000", padDigits is 2 and fill is (2 << 7) - 1 = 255, so the value becomes
        // 0xFF8000FF, an opaque RGBA colour; eight-digit strings get no padding.
        int padDigits = Math.Min(2, 8 - cleanString.Length);
        
        int fill = padDigits == 0 ? 0 : ((2 << (4 * padDigits - 1)) - 1);
        hex = (UInt32)((hex << (4 * padDigits)) | (UInt32)fill);
        Color color = NGUIMath.HexToColor(hex);

        foreach( UISprite sprite in m_sprites )
        {
            sprite.color = color;
        }
    }

}
