/*
 * Switches a challenge medal among three looks: disabled, normal and selected. Each method looks
 * up all three named medal elements, activates one and deactivates the other two. Any element that
 * GetElement returns null for is skipped, so a layout missing one medal still updates the rest.
 */
using TalviNia;
using UnityEngine;

public class ChallengeDetailsModule : ModuleContext
{
    public void SetDisabled()
    {
        GameObject disabledMedal = GetElement("medal_disabled", true);

        if( disabledMedal != null )
        {
            disabledMedal.SetActive( true );
        }

        GameObject normalMedal = GetElement("medal_normal", true);

        if( normalMedal != null )
        {
            normalMedal.SetActive( false );
        }

        GameObject selectedMedal = GetElement("medal_selected", true);

        if( selectedMedal != null )
        {
            selectedMedal.SetActive( false );
        }
    }

    /// <summary>
    /// Every method sets all three elements, so they can be called in any order and no earlier look
    /// stays visible.
    /// </summary>
    public void SetNormal()
    {
        GameObject disabledMedal = GetElement("medal_disabled", true);
        
        if( disabledMedal != null )
        {
            disabledMedal.SetActive( false );
        }
        
        GameObject normalMedal = GetElement("medal_normal", true);
        
        if( normalMedal != null )
        {
            normalMedal.SetActive( true );
        }
        
        GameObject selectedMedal = GetElement("medal_selected", true);
        
        if( selectedMedal != null )
        {
            selectedMedal.SetActive( false );
        }
    }

    public void SetSelected()
    {
        GameObject disabledMedal = GetElement("medal_disabled", true);
        
        if( disabledMedal != null )
        {
            disabledMedal.SetActive( false );
        }
        
        GameObject normalMedal = GetElement("medal_normal", true);
        
        if( normalMedal != null )
        {
            normalMedal.SetActive( false );
        }
        
        GameObject selectedMedal = GetElement("medal_selected", true);
        
        if( selectedMedal != null )
        {
            selectedMedal.SetActive( true );
        }
    }
}
