namespace online.client.services.cms.imagelib {
	/// <summary>
	/// Downloads images in batch.
	/// </summary>
	public interface ImageLoader {
		/// <summary>
		/// Loads the images.
		/// </summary>
		/// <param name="imageNames">Image names.</param>
		/// <param name="callback">Callback.</param>
		void LoadImages (System.Collections.Generic.IEnumerable<string> imageNames, BulkImageLoader.ImagesLoadedDelegate callback = null, string forSystem = null);
	}
}
