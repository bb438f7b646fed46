/*
 * String keys for the three boosts: grenade, rage and health pack.
 */
namespace GameConst
{
	static class BoostKeys
	{
		public const string GRENADE = "grenade";
		public const string RAGE = "rage"; 
		public const string HEALTHPACK = "healthPack";
	}
   
}
