/**
 * EngineSettings.cs
 *
 * Configuration settings specific to individual SaaS providers.
 * Convenient because we use one central class to manage these settings.
 *
 * Expects an EngineSettings object to be passed to the Analytics layer,
 * and then accessed internally to configure each SaaS provider.
 */

namespace PelreTor
{
	/// <summary>
	/// Holds the settings for one provider. Fields that provider does not use stay as empty
	/// strings, never null.
	/// </summary>
	public class EngineSettings
	{
		
		public Engine Engine;
		public bool Debug				= false;
		
		public string ApiKey			= string.Empty;
		public string GameKey			= string.Empty;
		public string SecretKey			= string.Empty;
		public string AppVersion		= string.Empty;
		public string ApiVersion		= string.Empty;
		
		public string PushNotificationKey = string.Empty; //Localytics specific
		
		/**
		 * Constructors
		 */
		
		public static EngineSettings GameAnalytics(string apiKey, string gameKey, string secretKey, string appVersion)
		{
			return new EngineSettings() {
				Engine			= (Engine) Engine.GameAnalytics,
				ApiKey			= apiKey,
				GameKey			= gameKey,
				SecretKey		= secretKey,
				AppVersion		= appVersion,
				ApiVersion		= "1",
			};
		}
		
		/// <summary>
		/// Swrve takes no secret key, so SecretKey stays empty.
		/// </summary>
		public static EngineSettings Swrve(string apiKey, string gameKey, string appVersion)
		{
			return new EngineSettings() {
				Engine			= (Engine) Engine.Swrve,
				ApiKey			= apiKey,
				GameKey			= gameKey,
				AppVersion		= appVersion,
				ApiVersion		= "1",
			};
		}
		
		/// <summary>
		/// HasOffers reuses the generic fields. The conversion key is stored in ApiKey and the
		/// advertiser id in GameKey, so readers must map them back the same way. ApiVersion stays
		/// empty.
		/// </summary>
		public static EngineSettings HasOffers(string advertiserId, string conversionKey, string appVersion)
		{
			return new EngineSettings() {
				Engine			= (Engine) Engine.HasOffers,
				ApiKey			= conversionKey,
				GameKey			= advertiserId,
				AppVersion		= appVersion,
			};
		}
		
		public static EngineSettings Localytics(string apiKey, string appVersion, string pushNotificationKey)
		{
			return new EngineSettings() {
				Engine					= (Engine) Engine.Localytics,
				ApiKey					= apiKey,
				AppVersion				= appVersion,
				PushNotificationKey		= pushNotificationKey,
			};
		}
		
		/// <summary>
		/// The account name is stored in ApiKey and the SDK secret in SecretKey.
		/// </summary>
		public static EngineSettings TapStream(string accountName, string sdkSecret, string appVersion)
		{
			return new EngineSettings() {
				Engine					= (Engine) Engine.Tapstream,
				ApiKey					= accountName,
				SecretKey				= sdkSecret,
				AppVersion				= appVersion,
			};
		}
	}
}
