namespace GooglePlayGames.BasicApi.Nearby {
	/// <summary>
	/// OnEndpointFound receives full EndpointDetails, but OnEndpointLost receives only the endpoint
	/// ID string.
	/// </summary>
	public interface IDiscoveryListener {
    	/// <summary>
    	/// Callback method to receive EndpointDetails when a remote endpoint
    	/// has been discovered.
    	/// </summary>
    	void OnEndpointFound(EndpointDetails discoveredEndpoint);

    	/// <summary>
    	/// Callback method to notify when we lose contact with
    	/// discovered remote endpoint.
    	/// </summary>
    	void OnEndpointLost(string lostEndpointId);
	}
}
