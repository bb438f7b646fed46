namespace LeanplumSDK.WebSocketSharp.Net
{
	/// <summary>
	/// Selects the AuthenticationScheme for the clients according to the specified HttpListenerRequest.
	/// </summary>
	/// <param name="httpRequest">
	/// A HttpListenerRequest that owned the authentication challenge.
	/// </param>
	/// <returns>
	/// One of the AuthenticationScheme enum values.
	/// </returns>
	internal delegate AuthenticationSchemes AuthenticationSchemeSelector(HttpListenerRequest httpRequest);
}
