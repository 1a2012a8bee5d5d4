/*
 * Stand-in for the UniGif Unity plug-in (outside code): decodes a GIF read from a URL or path into
 * frame textures through StbImageSharp and hands them to the callback, or throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using StbImageSharp;
using UnityEngine;

namespace UniGif
{
    public class GifTexture
    {
        public Texture2D m_texture2d;
        public float m_delaySec;

        public GifTexture(Texture2D texture2d, float delaySec)
        {
            this.m_texture2d = texture2d;
            this.m_delaySec = delaySec;
        }
    }

    public class UniGifLoader : MonoBehaviour
    {
        private static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// The callback gets (frames, loop count, width, height, byte count); loop count is 0 (loop
        /// forever). The GIF is read and decoded before Load returns, and a file that cannot be read
        /// or decoded throws to the caller.
        /// </summary>
        public void Load(string url, Action<List<GifTexture>, int, int, int, int> callback)
        {
            byte[] bytes = url.StartsWith("http://") || url.StartsWith("https://")
                ? http.GetByteArrayAsync(url).GetAwaiter().GetResult()
                : File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);

            var frames = new List<GifTexture>();
            int width = 0, height = 0;
            foreach (AnimatedFrameResult frame in ImageResult.AnimatedGifFramesFromStream(new MemoryStream(bytes), ColorComponents.RedGreenBlueAlpha))
            {
                width = frame.Width;
                height = frame.Height;
                Texture2D tex = new Texture2D(width, height);
                tex.SetTopDownRgba(frame.Data, width, height);
                frames.Add(new GifTexture(tex, frame.DelayInMs / 1000f));
            }
            callback(frames, 0, width, height, bytes.Length);
        }
    }
}
