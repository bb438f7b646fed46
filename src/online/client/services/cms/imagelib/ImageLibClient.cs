/*
 * Keeps one cache entry per image name and moves each through a small state machine: Request
 * queues it when it is new, failed or expired, Tick puts queued entries in flight, and Landed
 * records the result. The downloading counter is shared by Start and Landed and limits Tick to
 * four downloads at once, while DownloadImage starts one immediately regardless of that limit.
 * Downloads by URL go straight through the HTTP provider; the others go through the image service
 * by name. Tick must be called repeatedly for queued images to download, and its result tells
 * whether any work is still pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using online.client.bootstrap;
using online.common.services.cms.imagelib;

namespace online.client.services.cms.imagelib
{
    /// <summary>
    /// Downloads CMS images by name (or from a URL), turns them into sprites through the atlas
    /// builder factory and keeps them, each in the atlas of its size, until they expire. An image
    /// asked for shows its placeholder until its download lands. Tick starts queued downloads, high
    /// priority ones first, a few at a time.
    /// </summary>
    public class ImageLibClient : AbstractServiceClient, IImageLibClient
    {
        public enum ImageDownloadState
        {
            NotDownloaded,
            Queued,
            Downloading,
            Downloaded,
            Failed
        }

        /// <summary>
        /// One image: its sprite (the placeholder until downloaded), where it comes from, and until
        /// when it is good.
        /// </summary>
        public class ImageCacheEntry
        {
            public string name;
            public string url;
            public int width;
            public int height;
            public IAtlasSprite sprite;
            public ImageDownloadState state;
            public DateTime expiry;
            public bool isHighPriority;
        }

        /// <summary>
        /// Applied only by Tick; DownloadImage can push the number in flight above it.
        /// </summary>
        const int MaxDownloads = 4;

        readonly IAtlasBuilderFactory atlasBuilderFactory;
        readonly Dictionary<string, ImageCacheEntry> entries = new Dictionary<string, ImageCacheEntry>();
        readonly List<ImageCacheEntry> queue = new List<ImageCacheEntry>();
        readonly List<IAtlasBuilder> atlases = new List<IAtlasBuilder>();
        /// <summary>
        /// Downloads started and not yet landed; Start adds one and Landed removes one, whatever
        /// the outcome.
        /// </summary>
        int downloading;

        public ImageLibClient(RequestFactory requestFactory, IAtlasBuilderFactory atlasBuilderFactory) : base(requestFactory)
        {
            this.atlasBuilderFactory = atlasBuilderFactory;
        }

        public ImageCacheEntry GetImage(string name, int w, int h, byte[] placeholderImageData, int cacheExpiryTimeSeconds = 240, bool isHighPriority = false)
        {
            return GetImage(name, w, h, placeholderImageData == null ? null : atlasBuilderFactory.CreateSprite(placeholderImageData), cacheExpiryTimeSeconds, isHighPriority);
        }

        public ImageCacheEntry GetImage(string name, int w, int h, IAtlasSprite placeholderImageData, int cacheExpiryTimeSeconds = 240, bool isHighPriority = false)
        {
            return Request(name, null, w, h, placeholderImageData, cacheExpiryTimeSeconds, isHighPriority);
        }

        public ImageCacheEntry GetImageFromURL(string name, string url, int w, int h, IAtlasSprite placeholderSprite, int cacheExpiryTimeSeconds = 86400, bool isHighPriority = false)
        {
            return Request(name, url, w, h, placeholderSprite, cacheExpiryTimeSeconds, isHighPriority);
        }

        public ImageDownloadState DownloadImage(string name, int cacheExpiryTimeSeconds = 240)
        {
            // Fetched by name with no placeholder; the zero sizes and null url replace whatever
            // the entry held.
            ImageCacheEntry entry = Request(name, null, 0, 0, null, cacheExpiryTimeSeconds, false);
            // Only an entry that is queued at this point is started here; one already downloading,
            // or downloaded and still fresh, just reports its state.
            if (entry.state == ImageDownloadState.Queued)
            {
                queue.Remove(entry);
                // Taken out of the queue first so Tick cannot start it a second time; this start
                // skips the MaxDownloads check.
                Start(entry, cacheExpiryTimeSeconds);
            }
            return entry.state;
        }

        ImageCacheEntry Request(string name, string url, int w, int h, IAtlasSprite placeholder, int cacheExpiryTimeSeconds, bool isHighPriority)
        {
            ImageCacheEntry entry;
            if (!entries.TryGetValue(name, out entry))
            {
                // The placeholder is used only when the entry is created; later requests for the
                // same name keep the entry's current sprite.
                entries[name] = entry = new ImageCacheEntry { name = name, sprite = placeholder };
            }
            entry.url = url;
            entry.width = w;
            entry.height = h;
            // Queued and Downloading entries are never stale, so an entry sits in the queue at
            // most once, and a Downloaded entry that has not expired is served from cache.
            bool stale = entry.state == ImageDownloadState.NotDownloaded || entry.state == ImageDownloadState.Failed
                || entry.state == ImageDownloadState.Downloaded && entry.expiry <= DateTime.UtcNow;
            if (stale)
            {
                entry.state = ImageDownloadState.Queued;
                entry.isHighPriority = isHighPriority;
                // Expiry is first set at queue time; Tick turns what is left of it into the
                // lifetime it passes on, and Landed sets it again from the moment the data
                // arrives.
                entry.expiry = DateTime.UtcNow.AddSeconds(cacheExpiryTimeSeconds);
                queue.Add(entry);
            }
            return entry;
        }

        public bool Tick()
        {
            while (downloading < MaxDownloads && queue.Count > 0)
            {
                // Takes the first high-priority entry in queue order, otherwise the oldest; with
                // six queued and none downloading, one call starts four and leaves two.
                ImageCacheEntry next = queue.FirstOrDefault(x => x.isHighPriority) ?? queue[0];
                queue.Remove(next);
                // For example, an entry queued with 240 seconds and started 10 seconds later
                // passes 230, so the image expires 230 seconds after it lands.
                Start(next, (int)(next.expiry - DateTime.UtcNow).TotalSeconds);
            }
            return IsDownloading();
        }

        void Start(ImageCacheEntry entry, int cacheExpiryTimeSeconds)
        {
            entry.state = ImageDownloadState.Downloading;
            downloading++;
            if (entry.url != null)
            {
                // Both the success and the failure callback end in Landed, so the counter is
                // always decremented; a failure passes null, which marks the entry Failed.
                requestFactory.HttpProvider.Get(entry.url, new System.Collections.Specialized.NameValueCollection(), null,
                    (headers, status, body) => Landed(entry, body, cacheExpiryTimeSeconds),
                    (headers, reason, body) => Landed(entry, null, cacheExpiryTimeSeconds));
                return;
            }
            CreatePostServiceRequest<GetImageRequest, GetImageResponse>()
                .WithPostBody(new GetImageRequest { name = entry.name })
                .WithSuccessHandler(resp => Landed(entry, resp.imageData == null ? null : Convert.FromBase64String(resp.imageData), cacheExpiryTimeSeconds))
                .WithFailureHandler((info, reason, description) =>
                {
                    // A service failure also goes through Landed with no data, so the counter
                    // stays balanced and the entry becomes Failed.
                    Landed(entry, null, cacheExpiryTimeSeconds);
                    return true;
                })
                .Execute();
        }

        void Landed(ImageCacheEntry entry, byte[] imageData, int cacheExpiryTimeSeconds)
        {
            downloading--;
            // An empty body also counts as failure; the entry keeps the sprite it had, whether the
            // placeholder or an earlier image.
            if (imageData == null || imageData.Length == 0)
            {
                entry.state = ImageDownloadState.Failed;
                return;
            }
            IAtlasSprite sprite = atlasBuilderFactory.CreateSprite(imageData);
            // The atlas is chosen by the decoded sprite's real size, not by the width and height
            // the entry was requested with.
            GetOrCreateAtlasBySize(sprite.Width, sprite.Height).AddSprite(entry.name, sprite);
            entry.sprite = sprite;
            entry.state = ImageDownloadState.Downloaded;
            entry.expiry = DateTime.UtcNow.AddSeconds(cacheExpiryTimeSeconds);
        }

        public bool IsDownloading(string name)
        {
            ImageCacheEntry entry;
            // Unknown names report false rather than throwing.
            return entries.TryGetValue(name, out entry) && (entry.state == ImageDownloadState.Queued || entry.state == ImageDownloadState.Downloading);
        }

        public bool IsDownloading()
        {
            return downloading > 0 || queue.Count > 0;
        }

        public ImageCacheEntry GetImageState(string name)
        {
            ImageCacheEntry entry;
            entries.TryGetValue(name, out entry);
            return entry;
        }

        public IAtlasBuilder GetAtlasBySize(int width, int height)
        {
            // Returns null when no atlas of that exact size exists yet.
            return atlases.FirstOrDefault(x => x.Width == width && x.Height == height);
        }

        public IAtlasBuilder GetAtlasByImageName(string name)
        {
            return atlases.FirstOrDefault(x => x.HasSprite(name));
        }

        public IAtlasBuilder GetOrCreateAtlasBySize(int width, int height)
        {
            IAtlasBuilder atlas = GetAtlasBySize(width, height);
            if (atlas == null)
            {
                atlas = atlasBuilderFactory.CreateAtlasBuilder(width, height);
                atlases.Add(atlas);
            }
            return atlas;
        }
    }
}
