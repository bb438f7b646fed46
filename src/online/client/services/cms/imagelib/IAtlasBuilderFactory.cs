namespace online.client.services.cms.imagelib {
	/// <summary>
	/// Atlas builder factory.
	/// </summary>
	public interface IAtlasBuilderFactory {
		/// <summary>
		/// Creates the atlas builder.
		/// </summary>
		/// <returns>The atlas builder.</returns>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		IAtlasBuilder CreateAtlasBuilder (int width, int height);

		/// <summary>
		/// Creates a sprite from the encoded image data.
		/// </summary>
		/// <returns>Sprite object</returns>
		/// <param name="imageData">Encoded jpeg or png data.</param>
		IAtlasSprite CreateSprite (byte[] imageData);
	}
}
