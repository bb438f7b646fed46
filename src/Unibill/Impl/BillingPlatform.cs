namespace Unibill.Impl {
	/// <summary>
	/// Enumerates the platforms we can bill on
	/// </summary>
	public enum BillingPlatform {
		/// <summary>
		/// Google play on android
		/// </summary>
		GooglePlay,
		/// <summary>
		/// Amazon Appstore on android
		/// </summary>
		AmazonAppstore,
		/// <summary>
		/// Samsung Apps on android
		/// </summary>
		SamsungApps,
		/// <summary>
		/// Apples AppStore for ios
		/// </summary>
		AppleAppStore,
		/// <summary>
		/// Apples AppStore for mac
		/// </summary>
		MacAppStore,
		/// <summary>
		/// Windows phone store
		/// </summary>
		WindowsPhone8,
		/// <summary>
		/// Windows 8 & 8.1 store
		/// </summary>
		Windows8_1,
	    /// <summary>
	    /// Steam
	    /// </summary>
	    Steam,
		/// <summary>
		/// Editor mode
		/// </summary>
		UnityEditor
	}
}
