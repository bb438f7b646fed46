/*
 * Event name strings shared by gameplay, audio, arena, level select and friend challenge code,
 * grouped under the section comments below. The values mix snake_case and camelCase and often
 * differ from the constant names, so any comparison must use the value exactly as written.
 */
namespace GameConst
{
	public static class EventNames
	{
      public const string TAP_START = "tap_start";
      public const string JUMP_LAUNCH = "jumpLaunch";	// some eggs sync off this
      public const string MISSED_JUMP = "missed_jump";
      public const string MISSED_TURN = "missed_turn";
      public const string EXIT_TURN = "exitTurn";		// some eggs sync off this
      public const string START_TURN = "startTurn";	// some eggs sync off this
      public const string PAUSE_PROGRESS = "pause_progress";
      public const string SLOW_DOWN_ACTIVATED = "slowdown_activated";
      public const string REWIND_ACTIVATED = "rewind_activated";
      public const string TUCK = "tuck";
      public const string RESTORE_PROGRESS = "restore_progress";
      public const string STOPPED = "stopped";
      public const string LEVEL_START = "level_start";
      public const string TAP_ACTION = "tap_action";
      /// <summary>
      /// Left and right counterparts of TAP_ACTION, each a distinct string.
      /// </summary>
      public const string TAP_ACTION_LEFT = "tap_action_left";
      public const string TAP_ACTION_RIGHT = "tap_action_right";
      public const string RELEASE_ACTION = "release_action";
      public const string LANDING = "landing";
		public const string PLAY_SCREEN_MUSIC = "play_screen_music";
		public const string PLAY_INDUSTRIAL_AMBIANCE = "play_industrial_ambiance";
		public const string PLAY_ICE_AMBIANCE = "play_ice_ambiance";	// sof3
		/// <summary>
		/// In these skull-count music events the constant names put the number first, while the
		/// values put it last, as in success_music_1skull.
		/// </summary>
		public const string PLAY_1_SKULL_SUCCESS_MUSIC = "play_success_music_1skull";
		public const string PLAY_2_SKULL_SUCCESS_MUSIC = "play_success_music_2skull";
		public const string PLAY_3_SKULL_SUCCESS_MUSIC = "play_success_music_3skull";
		public const string PLAY_LANDING_SCREEN_MUSIC = "play_landing_screen_music";
		public const string SKULL_AWARDED = "skullAwarded";
		public const string PLAY_FAIL_MUSIC = "play_fail_music";
		public const string ON_WIN = "on_win";
		public const string ON_LOSE = "on_lose";

		/// <summary>
		/// The stopping counterpart to PLAY_SCREEN_MUSIC.
		/// </summary>
		public const string STOP_SCREEN_MUSIC = "stop_screen_music";

		public const string TIMER_COMPLETE = "timer_complete";
      
      //Arena Only
      public const string HUD_ACTIVE = "hud_active";
      /// <summary>
      /// These two turn values are camelCase, unlike the other arena values.
      /// </summary>
      public const string IN_LEFT_TURN = "inLeftTurn";
      public const string IN_RIGHT_TURN = "inRightTurn";
      public const string ENTER_SCENE = "enter_scene";
      public const string EXIT_SCENE = "exit_scene";
		/// <summary>
		/// Win events for the three medal tiers, bronze through gold.
		/// </summary>
		public const string WIN_BRONZE = "win_bronze";
		public const string WIN_SILVER = "win_silver";
		public const string WIN_GOLD = "win_gold";

		//levelSelect events
		public const string NEW_GEAR_AVAILABLE = "new_gear_available";
      public const string OPEN_GATE = "open_gate";
      public const string ULLER_ACTIVATED = "uller_activated";

		//friend chalange
      public const string CHALLENGE_FRIEND = "challenged_friend";
		public const string CHALLENGE_UNIQUE_FRIEND = "challenged_unique_friend";
      public const string WON_CHALLENGE = "won_challenge";
      public const string CHALLENGE_COMPLETE = "challenge_complete";
      /// <summary>
      /// Reward events for the daily and weekly challenge periods.
      /// </summary>
      public const string DAILY_CHALLENGE_REWARD = "daily_challenge_reward";
      public const string WEEKLY_CHALLENGE_REWARD = "weekly_challenge_reward";
	}
}
