/*
 * Updates a character toggle. SetCharacterIcon swaps the icon's sprite name.
 * SetCharacterToggleAvailable shows the available element and hides the locked one, or the
 * reverse, skipping either element if it is missing.
 */
using UnityEngine;
using TalviNia;

public class CharacterToggleModule : ModuleContext 
{
    public void SetCharacterIcon(string newIcon)
    {
        UISprite sprite = GetElement("icon", true).GetComponent<UISprite>();
        sprite.spriteName = newIcon;
    }
    
    public void SetCharacterToggleAvailable(bool isAvailable)
    {
        GameObject lockedIcon = GetElement("locked", true);
        if (lockedIcon != null)
        {
            lockedIcon.SetActive(!isAvailable);
        }
        
        GameObject unlockedIcon = GetElement("available", true);
        if (unlockedIcon != null)
        {
            unlockedIcon.SetActive(isAvailable);
        }
    }
}
