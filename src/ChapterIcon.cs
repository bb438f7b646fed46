/*
 * Sets each sprite's name to the base name plus the active character's name, both whenever the
 * object is enabled and on each UpdateIcon call.
 */
using UnityEngine;

public class ChapterIcon : MonoBehaviour
{
    [SerializeField] 
    UISprite[] m_sprites;
    
    [SerializeField]
    string m_spriteBaseName = "ui_shared_chapter_"; // $(MPCharacter)

    void OnEnable()
    {
        foreach( UISprite sprite in m_sprites )
        {
            sprite.spriteName = m_spriteBaseName + CarnageOnlineManager.Instance.Client.ActiveCharacterName;
        }
    }

    public void UpdateIcon()
    {
        foreach (UISprite sprite in m_sprites)
        {
            sprite.spriteName = m_spriteBaseName + CarnageOnlineManager.Instance.Client.ActiveCharacterName;
        }
    }
}
