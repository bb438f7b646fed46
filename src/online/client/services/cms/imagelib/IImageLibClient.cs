using System;

namespace online.client.services.cms.imagelib {
	using Type = ImageLibClient.ImageDownloadState;
	public interface IImageLibClient {
		/// <summary>
		/// Gets the image. The returned texture will be of size w,h. The default placeholder image bytes will be used if
		/// cachedImageData is not found or has expired. Default placeholder should be an image json file embeded into the program.
		/// </summary>
		/// <returns>The image.</returns>
		/// <param name="name">Name.</param>
		/// <param name="w">The width.</param>
		/// <param name="h">The height.</param>
		/// <param name="placeholderImageData">Placeholder image data.</param>
		ImageLibClient.ImageCacheEntry GetImage (string name, int w, int h, byte[] placeholderImageData, int cacheExpiryTimeSeconds = 240, bool isHighPriority = false);
		/// <summary>
		/// Same as the overload above, but the placeholder is a ready sprite; expiry defaults to
		/// 240 seconds, four minutes.
		/// </summary>
		ImageLibClient.ImageCacheEntry GetImage (string name, int w, int h, IAtlasSprite placeholderImageData, int cacheExpiryTimeSeconds = 240, bool isHighPriority = false);
		/// <summary>
		/// Type here is the ImageDownloadState alias at the top of the file, not System.Type.
		/// </summary>
		Type DownloadImage(string name, int cacheExpiryTimeSeconds = 240);

		/// <summary>
		/// URL images default to 86400 seconds, one day, rather than the 240 seconds used above.
		/// </summary>
		ImageLibClient.ImageCacheEntry GetImageFromURL(string name, string url, int w, int h, IAtlasSprite placeholderSprite, int cacheExpiryTimeSeconds = 86400, bool isHighPriority = false);
		/// <summary>
		/// Asks about one image by name; the overload without arguments asks about downloads in
		/// general.
		/// </summary>
		bool IsDownloading( string name );
		ImageLibClient.ImageCacheEntry GetImageState( string name );

		IAtlasBuilder GetAtlasBySize(int width, int height);
		IAtlasBuilder GetAtlasByImageName(string name);
		/// <summary>
		/// Differs from GetAtlasBySize in that it makes an atlas of that size when none is found.
		/// </summary>
		IAtlasBuilder GetOrCreateAtlasBySize(int width, int height);

		bool Tick ();
		bool IsDownloading();
	}
}
