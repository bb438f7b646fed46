namespace online.common.services.cms.imagelib
{
    /// <summary>
    /// Asks the CMS image library for an image by name.
    /// </summary>
    [RhRoute("/imagelib/get", "POST")]
    [RhAuthenticated]
    public class GetImageRequest
    {
        public string name { get; set; }
    }

    /// <summary>
    /// The image as base64 PNG or JPEG data; null when the library has none by that name.
    /// </summary>
    public class GetImageResponse
    {
        public string imageData { get; set; }
    }
}
