/*
 * Shows the listed sprite objects whose ID matches and hides the rest, or hides every entry.
 */
using UnityEngine;

public class SpriteController : MonoBehaviour {

	[System.Serializable]
	public class SpriteEntry
	{
		public string			spriteID;
		public GameObject		spriteObject;
	}
	public SpriteEntry[]		spriteEntries = new SpriteEntry[0];

	public void SetSprite( string spriteID )
	{
		foreach( SpriteEntry entry in spriteEntries )
		{
			// The match is exact and case-sensitive. Duplicate IDs all turn on, and an unknown ID
			// hides every entry.
			if( entry.spriteID.Equals( spriteID, System.StringComparison.Ordinal ) )
			{
				entry.spriteObject.SetActive( true );
			}
			else
			{
				entry.spriteObject.SetActive( false );
			}
		}
	}

	public void HideAllSprites()
	{
		foreach( SpriteEntry entry in spriteEntries )
		{
			entry.spriteObject.SetActive( false );
		}
	}
}
