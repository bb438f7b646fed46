using System.IO;

namespace online.client.bootstrap
{
    /// <summary>
    /// One file part of a multipart/form-data post; the provider disposes the stream once sent.
    /// </summary>
    public class MultipartFileUpload
    {
        public string name;
        public string fileName;
        public string contentType;
        public Stream stream;
    }
}
