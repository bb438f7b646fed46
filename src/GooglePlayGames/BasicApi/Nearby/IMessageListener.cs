namespace GooglePlayGames.BasicApi.Nearby {
	/// <summary>
	/// Messages carry raw bytes and a reliability flag, while a disconnection gives only the
	/// endpoint ID.
	/// </summary>
	public interface IMessageListener {
    	/// <summary>
    	/// Callback method to receive messages from a remote endpoint.
    	/// </summary>
    	void OnMessageReceived(string remoteEndpointId, byte[] data,
    			bool isReliableMessage);

    	/// <summary>
    	/// Callback method to notify that the remote endpoint has disconnected.
    	/// </summary>
    	void OnRemoteEndpointDisconnected(string remoteEndpointId);
	}
}
