/*
 * Sets up to MaxStars star sprites, found as elements Star1 to Star5, to an iron sprite, a ghost
 * sprite or hidden, depending on their position.
 */
using UnityEngine;
using Rules;
using TalviNia;
using TalviNia.Tags;

public class StarValueModule : ModuleContext
{
	private readonly int MaxStars = 5;
	
	public void SetNumberOfStarsShowing(Wargear wargear)
	{
        int numGrayStars = 0;
        int numSilverStars = 0;
		
        GameObject star;
		
        for (int i = 1; i < MaxStars + 1; i++)
        {
            // Missing elements or sprites are skipped without error.
            star = GetElement("Star" + i,true);
            if (star != null)
            {
                UISprite starsprite = star.GetComponent<UISprite>();
                if (starsprite != null)
                {
                    //If star counter matches number of yellow/empty stars...
                    if (i <= numSilverStars)
                    {
                        starsprite.spriteName = "ui_shared_ironStar";
                        if(!starsprite.gameObject.activeInHierarchy)
                        {
                            starsprite.gameObject.SetActive(true);
                        }
                    }
                    //If star counter matches number of gray stars we should show...
                    else if (i <= numGrayStars)
                    {
                        starsprite.spriteName = "ui_shared_ironStarGhost";
                        if(!starsprite.gameObject.activeInHierarchy)
                        {
                            starsprite.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        starsprite.gameObject.SetActive(false);
                    }
                }
            }
        }
	}
}
