using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace online.client.services.cms.imagelib
{
    /// <summary>
    /// Loads a batch of CMS images as a coroutine: asks for each (its placeholder shown meanwhile)
    /// and ticks the image client until all have landed or the time limit passes.
    /// </summary>
    public static class BulkImageLoader
    {
        /// <summary>
        /// allLoaded is false when an image failed or the time ran out.
        /// </summary>
        public delegate void ImagesLoadedDelegate(bool allLoaded);

        public class ImageToLoad
        {
            public string name;
            public byte[] placeholderBytes;
        }

        public static IEnumerator LoadImagesAsync(IImageLibClient client, List<ImageToLoad> images, int timeLimitSeconds, ImagesLoadedDelegate callback)
        {
            List<ImageLibClient.ImageCacheEntry> entries = images.Select(x => client.GetImage(x.name, 0, 0, x.placeholderBytes)).ToList();
            float deadline = UnityEngine.Time.realtimeSinceStartup + timeLimitSeconds;
            while (client.Tick() && UnityEngine.Time.realtimeSinceStartup < deadline)
            {
                yield return null;
            }
            if (callback != null)
            {
                callback(entries.All(x => x.state == ImageLibClient.ImageDownloadState.Downloaded));
            }
        }
    }
}
