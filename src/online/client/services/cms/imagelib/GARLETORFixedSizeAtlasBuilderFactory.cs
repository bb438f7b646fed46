/*
 * Gives the image library its Unity pieces: a sprite is a texture decoded from image bytes, and an
 * atlas builder only records which sprites it holds under which names, along with the size it was
 * made for. The image client asks this factory for a sprite whenever a download lands, and for one
 * atlas builder per sprite size.
 */
using System.Collections.Generic;
using UnityEngine;

namespace online.client.services.cms.imagelib
{
    /// <summary>
    /// Unity side of the image library: sprites are textures loaded from the image data, and each
    /// atlas holds the sprites of one fixed size, by name.
    /// </summary>
    public class GARLETORFixedSizeAtlasBuilderFactory : IAtlasBuilderFactory
    {
        class Sprite : IAtlasSprite
        {
            readonly Texture2D texture;

            public Sprite(Texture2D texture)
            {
                this.texture = texture;
            }

            public int Width { get { return texture.width; } }

            public int Height { get { return texture.height; } }

            public object Native { get { return texture; } }

            public void Dispose()
            {
                // Destroys the underlying Unity texture, so the sprite's Native object cannot be
                // used after this.
                Object.Destroy(texture);
            }
        }

        class Atlas : IAtlasBuilder
        {
            readonly Dictionary<string, IAtlasSprite> sprites = new Dictionary<string, IAtlasSprite>();

            public Atlas(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; private set; }

            public int Height { get; private set; }

            public void AddSprite(string name, IAtlasSprite sprite)
            {
                // Indexer assignment, so adding a name that is already present replaces its sprite
                // instead of throwing.
                sprites[name] = sprite;
            }

            public bool HasSprite(string name)
            {
                return sprites.ContainsKey(name);
            }
        }

        public GARLETORFixedSizeAtlasBuilderFactory(GameObject owner)
        {
        }

        public IAtlasBuilder CreateAtlasBuilder(int width, int height)
        {
            return new Atlas(width, height);
        }

        public IAtlasSprite CreateSprite(byte[] imageData)
        {
            // Created at 1x1 because LoadImage resizes the texture to the decoded image, so Width
            // and Height then report the image's own size.
            Texture2D texture = new Texture2D(1, 1);
            texture.LoadImage(imageData);
            return new Sprite(texture);
        }
    }
}
