/*
 * Packs loaded icons into square atlas pages of one AtlasGroup size. Each image gets a free
 * rectangle on the first page it fits (a new page is opened when none has room), its pixels copied
 * there, a uv rect and a FairyGUI NTexture over that region. Removing an image gives its rectangle
 * back to its page.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

namespace DynamicAtlas
{
    public class DynamicAtlas
    {
        private readonly int size;
        private readonly List<RenderTexture> renderTexList = new List<RenderTexture>();
        private readonly List<List<IntRect>> freeRects = new List<List<IntRect>>();
        private readonly Dictionary<string, ImageInfo> images = new Dictionary<string, ImageInfo>();

        public DynamicAtlas(AtlasGroup group)
        {
            this.size = (int)group;
        }

        public int renderTextureCount => this.renderTexList.Count;
        public int imageCount => this.images.Count;
        public IEnumerable<KeyValuePair<string, ImageInfo>> imageEnumerable => this.images;
        public IEnumerable<RenderTexture> renderTexListCollection => this.renderTexList;

        public NTexture getTextureOnFairyGUI(string path)
        {
            return this.images.TryGetValue(path, out ImageInfo info) ? info.nTexture : null;
        }

        public NTexture addTextureOnFairyGUI(string path, Texture2D texture)
        {
            if (this.images.TryGetValue(path, out ImageInfo old))
            {
                return old.nTexture;
            }
            if (texture.width > this.size || texture.height > this.size)
            {
                throw new ArgumentException($"texture {texture.width}x{texture.height} is larger than the atlas {this.size}");
            }
            int index = 0;
            int free = -1;
            for (; index < this.freeRects.Count; ++index)
            {
                free = this.freeRects[index].FindIndex(r => r.width >= texture.width && r.height >= texture.height);
                if (free >= 0)
                {
                    break;
                }
            }
            if (free < 0)
            {
                this.renderTexList.Add(new RenderTexture(this.size, this.size, 0) { name = $"DynamicAtlas {index}" });
                this.freeRects.Add(new List<IntRect> { new IntRect(0, 0, this.size, this.size) });
                free = 0;
            }
            // Guillotine split: the rest of the row goes right, the rest of the column below.
            List<IntRect> page = this.freeRects[index];
            IntRect slot = page[free];
            page.RemoveAt(free);
            IntRect rect = new IntRect(slot.x, slot.y, texture.width, texture.height);
            if (slot.width > rect.width)
            {
                page.Add(new IntRect(rect.right, slot.y, slot.width - rect.width, rect.height));
            }
            if (slot.height > rect.height)
            {
                page.Add(new IntRect(slot.x, rect.top, slot.width, slot.height - rect.height));
            }
            Graphics.CopyTexture(texture, 0, 0, 0, 0, texture.width, texture.height, this.renderTexList[index], 0, 0, rect.x, rect.y);
            Rect uv = new Rect((float)rect.x / this.size, (float)rect.y / this.size, (float)rect.width / this.size, (float)rect.height / this.size);
            NTexture nTexture = new NTexture(this.renderTexList[index], rect.rect);
            this.images[path] = new ImageInfo { nTexture = nTexture, oTexture = texture, texureIndex = index, rect = uv, intRect = rect };
            return nTexture;
        }

        public void removeTexture(string path)
        {
            if (this.images.Remove(path, out ImageInfo info))
            {
                this.freeRects[info.texureIndex].Add(info.intRect);
            }
        }

        internal void updateImageInfo(string path, in ImageInfo info)
        {
            if (this.images.ContainsKey(path))
            {
                this.images[path] = info;
            }
        }
    }
}

namespace ImageHelper
{
    /// <summary>The namespace GIconManager imports for its image code; it needs no member of it.</summary>
    internal static class ImageHelperNamespace
    {
    }
}
