namespace online.client.services.cms.imagelib {
	/// <summary>
	/// Atlas builder interface. This interface basically represents a platform-specific, in memory atlas that will be saved
	/// to the disk cache. Platforms should provide their own implementation of this class based on their capabilities.
	/// </summary>
	public interface IAtlasBuilder {
		/// <summary>
		/// Gets the width.
		/// </summary>
		/// <value>The width.</value>
		int Width {
			// Width and Height identify the atlas: IImageLibClient finds atlases by this size
			// through GetAtlasBySize and GetOrCreateAtlasBySize.
			get;
		}

		/// <summary>
		/// Gets the height.
		/// </summary>
		/// <value>The height.</value>
		int Height {
			// Read together with Width; the pair is the lookup key for the atlas.
			get;
		}

		/// <summary>
		/// Adds the sprite. The sprite should not disposed by this function - This function will perform a platform-specific
		/// blit operation on the in memory copy.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="sprite">Sprite.</param>
		void AddSprite(string name, IAtlasSprite sprite);

		/// <summary>
		/// Hases the sprite. Returns true if a sprite with the given name has been added to this atlas.
		/// </summary>
		/// <returns><c>true</c>, if sprite was hased, <c>false</c> otherwise.</returns>
		/// <param name="name">Name.</param>
		bool HasSprite (string name);
	}
}
