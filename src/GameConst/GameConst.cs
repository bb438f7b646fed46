/*
 * Game-wide constants: default character and graph names, the guild size cap, colors for the
 * different kicker types, scene names, and two lists that group scenes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameConst
{
    public static class Globals
    {
        public const string defaultCharacterType = "ultraMarine";
        public const string progressionGraphName = "progressionGraph";
        public const int maxGuildMemberSize = 16;

        public static Color kickerColorDefault = Color.white;
        /// <summary>
        /// Channels are written as 0–255 values divided by 255 to fit Unity's 0–1 range; every
        /// kicker color here has alpha 0, unlike the opaque white default.
        /// </summary>
        public static Color kickerGrenadeColor = new Color(245 / 255.0f, 245 / 255.0f, 117 / 255.0f, 0);
        public static Color kickerEnrageColor = new Color(188 / 255.0f, 0 / 255.0f, 255 / 255.0f, 0);
        public static Color kickerHealthColor = new Color(240 / 255.0f, 14 / 255.0f, 14 / 255.0f, 0);
        public static Color kickerCurrencyColor = new Color(163 / 255.0f, 163 / 255.0f, 163 / 255.0f, 0);
    }

    public static class SceneNames
    {
        public const string CAMPAIGN_SCREEN = "campaign_screen";
        public const string LEVEL_RESULTS_SCREEN = "level_results_screen";
        public const string INVENTORY_SCREEN = "inventory_screen";
        public const string GAMEPLAY_SCREEN = "1. prototype_level";
        public const string PVP_GAMEPLAY_SCREEN = "pvp_gameplay_screen";
        public const string PURCHASE_CHARACTER_SCREEN = "purchase_character_screen";
        public const string GUILD_SCREEN = "guild_screen";
        public const string PURCHASE_PREMIUM_CURRENCY_SCREEN = "purchase_screen";
        public const string TRANSITION_SCREEN = "transition_screen";
        public const string FRIEND_MANAGEMENT_SCREEN = "friend_management_screen";

        /// <summary>
        /// These lists are static and mutable rather than constant, so any code can change their
        /// contents at runtime.
        /// </summary>
        public static List<string> HEAVY_SCENES = new List<string>() {  "0. gameloader",
                                                                        GAMEPLAY_SCREEN,
                                                                        INVENTORY_SCREEN,
                                                                        PURCHASE_CHARACTER_SCREEN,
                                                                        PVP_GAMEPLAY_SCREEN};

        public static List<string> HEAVY_INTO_SELF_SCENES = new List<string>() {  CAMPAIGN_SCREEN };
        
    }
}
