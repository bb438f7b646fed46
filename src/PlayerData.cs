/*
 * Holds saved per-player state, such as session and save counters, account creation date and
 * redemption codes. It also keeps per-character data keyed by string in characterDataDict.
 */
using UnityEngine;
using TalviNia;
using System.Collections.Generic;
using online.common;

using System;
using JsonFx.Json;


public class PlayerData {

    /// <summary>
    /// The field initializer sets 1.0 first; this constructor then replaces it with
    /// DataObjectVersions.PlayerDataVersion.
    /// </summary>
    public PlayerData() {
        versionNumber = DataObjectVersions.PlayerDataVersion;
    }

    public class CharacterData
    {
        public int cdCurrentCampaignFloor;
        public carnage.common.services.players.CarnTxUtil.SupplyCacheType cdMissionCacheType;

        public Dictionary<int, int> cdLastLevelShownID = new Dictionary<int, int>();

        /// <summary>
        /// A new character's mission cache starts open.
        /// </summary>
        public bool cdIsMissionCacheOpen = true;
    }


    public int purchaseNumber;
    public bool dailyRewardFreeRerollRedeemed;

    /// <summary>
    /// JsonIgnore keeps this count out of JsonFx serialization.
    /// </summary>
    [JsonIgnore]
    public int numSecondaryAttackResources;


    public System.DateTime lastLevelExitTime;

	public float versionNumber = 1.0f;
																		  
	public int sessionNumber = 1;						   

    /// <summary>
    /// A new object stamps the account with its local construction time.
    /// </summary>
    public DateTime accountCreationDate = System.DateTime.Now;

	public string socialID = string.Empty;

    public uint levelResultsActiveTab = 2;

    public List<string> marketingRedemptionCodes = new List<string>();

    public int lastViewedGearTier = 0;

    public int saveNumber = 0; // starts at 0

    public Dictionary<int, int> lastLevelShownID = new System.Collections.Generic.Dictionary<int, int>();

    public Dictionary<string, CharacterData> characterDataDict = new Dictionary<string, CharacterData>();
}
