using System;

namespace online.client.services.cms.imagelib {
	/// <summary>
	/// Represents an Atlas sprite.
	/// </summary>
	public interface IAtlasSprite: IDisposable {
		/// <summary>
		/// Gets the width.
		/// </summary>
		/// <value>The width.</value>
		int Width {
			// The sprite is IDisposable; AddSprite leaves it undisposed, so whoever created it
			// must dispose it.
			get;
		}

		/// <summary>
		/// Gets the height.
		/// </summary>
		/// <value>The height.</value>
		int Height {
			get;
		}

		/// <summary>
		/// Gets the image data. The type returned by this property should be known to platform code.
		/// </summary>
		/// <value>The data.</value>
		object Native {
			// Shared code should only pass this along; platform code casts it to its own type.
			get;
		}
	}
}
