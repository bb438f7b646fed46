/*
 * Request and response for POST /collectreward, naming a level and character.
 */
using System;
using online.common;
using System.ComponentModel;
using carnage.common.services.players;

namespace carnage.common.services.carnmatch
{
	[RhRoute("/collectreward", "POST")]
	[RhAuthenticated]
	[Serializable]
	public class CollectLevelRewardRequest
	{
		public int levelID { get; set;}
		public int characterID {get; set;}
	}
	
	[Serializable]
	public class CollectLevelRewardResponse
	{
		/// <summary>
		/// DefaultValue is only metadata and does not set the property, so a new response starts
		/// with successful set to false.
		/// </summary>
		[DefaultValue(true)]
		public bool successful { get; set; }
	}
}
