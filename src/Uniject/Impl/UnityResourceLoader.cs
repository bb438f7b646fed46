/*
 * Opens a TextAsset from a Unity Resources folder as a TextReader. The path has no file extension.
 */
using System.IO;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityResourceLoader : IResourceLoader
	{
		#region IResourceLoaders Members

		public TextReader openTextFile( string path )
		{
			var asset = ( TextAsset )Resources.Load( path, typeof( TextAsset ) );

			return new StringReader(asset.text);
		}
		#endregion
	}
}
