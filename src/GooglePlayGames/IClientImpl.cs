using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames {
	/// <summary>
	/// Client implementation. Components on top of the BasicApi may implement this
	/// interface to provide the ability to construct services and perform actions
	/// on the native game service implementation.
	/// </summary>
	internal interface IClientImpl {
		/// <summary>
		/// Creates the platform configuration. This is specific to the underlying implementation.
		/// </summary>
		/// <param name="clientConfig">Client config.</param>
		PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

		/// <summary>
		/// Creates a token client.
		/// </summary>
		/// <param name="reset">If set to <c>true</c>, the next token retrieved will be
		/// forcibly using the scopes supplied in this configuration. This should be used
		/// if scopes in the Android manifest have changed.</param>
		TokenClient CreateTokenClient(bool reset);

		/// <summary>
		/// Gets the player stats. 
		/// </summary>
		/// <param name="apiClientPtr">Pointer to a managed object reference to the api client to use.</param>
		/// <param name="callback">Callback to retrieve player stats.</param>
		void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
	}
}
