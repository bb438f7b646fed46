using System.IO;
using System.Text;

namespace JsonFx.Json
{
	#region Interfaces

	/// <summary>
	/// Defines a writer for a particular data serialization format
	/// </summary>
	public interface IDataWriter
	{
		/// <summary>
		/// ContentEncoding, ContentType and FileExtension describe the output format. They
		/// correspond to the extension and header arguments IDataWriterProvider.Find takes.
		/// </summary>
		System.Text.Encoding ContentEncoding { get; }

		string ContentType { get; }

		string FileExtension { get; }

		void Serialize(TextWriter output, object data);
	}

	/// <summary>
	/// Defines a provider of collection of IDataWriter
	/// </summary>
	public interface IDataWriterProvider
	{
		IDataWriter DefaultDataWriter { get; }

		IDataWriter Find(string extension);

		/// <summary>
		/// Selects a writer from HTTP Accept and Content-Type header values.
		/// </summary>
		IDataWriter Find(string acceptHeader, string contentTypeHeader);
	}
	
	#endregion Interfaces
}
