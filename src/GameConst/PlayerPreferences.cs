/*
 * Preference keys and the integers stored under them. ON is 0 and OFF is 1, and the quality values
 * skip from 0 straight to 4.
 */
namespace GameConst
{
	public static class PlayerPreferences
	{
		public const string MUSIC = "Music";
		public const string SFX = "Sfx";
		public const string LANGUAGE = "Language";
		public const string QUALITY = "Quality";

		public const int ON = 0;
		public const int OFF = 1;
		
		public const int LANGUAGE_ENGLISH = 0;
		public const int LANGUAGE_FRENCH = 1;

		public const int QUALITY_FASTEST = 0;
		public const int QUALITY_BEAUTIFUL = 4;
	}
}
