/*
 * Loads animated GIFs through a UniGifLoader once per url and keeps the decoded frames in a
 * dictionary for later calls. Load first checks the cache by url and by an optional token, then
 * joins any load already running for the same url, and otherwise starts one. Its finally block
 * hands the clip to the joined callers and drops the pending task. Dispose destroys the cached
 * frame textures and clears the static inst that Awake set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniGif;

namespace ETModel
{
    public class GifComponentAwakeSystem : AwakeSystem<GifComponent>
    {
        public override void Awake(GifComponent self)
        {
            self.Awake();
        }
    }

    public class GifClip
    {
        public List<GifTexture> frames;
        public int loopCount;
        public int width;
        public int height;
    }

    public class GifComponent : Component
    {
        public static GifComponent inst;
        /// <summary>
        /// A pending load: callers for the same url await AddTask on it, and the Load call that
        /// started it passes the result to FlushResult.
        /// </summary>
        class LoadTask : TaskList<GifClip>
        {
            public string url;
            public LoadTask(string _url)
            {
                url = _url;
            }
            public bool IsSelf(string _url)
            {
                return !string.IsNullOrEmpty(url) && url == _url;
            }
            public override void FlushResult(GifClip value)
            {
                base.FlushResult(value);
                // Blanking url makes IsSelf false from now on, so a later Load cannot join a task
                // whose result was already flushed.
                url = string.Empty;
            }
        }

        Dictionary<string, GifClip> _clips = new Dictionary<string, GifClip>();
        List<LoadTask> _loadTasks = new List<LoadTask>();
        public void Awake()
        {
            inst = this;
            // Reuses a UniGifLoader already on the GameObject and adds one only when none is
            // found.
            _loader = GameObject.GetComponent<UniGifLoader>();
            if(_loader == null)
            {
                _loader = GameObject.AddComponent<UniGifLoader>();
            }
        }

        UniGifLoader _loader;
        public override void Dispose()
        {
            foreach (var pair in _clips)
            {
                foreach (var elem in pair.Value.frames)
                {
                    GameObject.Destroy(elem.m_texture2d);
                }
            }
            _clips.Clear();
            inst = null;
            base.Dispose();
        }


        public async ETTask<GifClip> Load(string url, string token = "")
        {
            GifClip cachedClip;
            if(_clips.TryGetValue(url, out cachedClip))
            {
                return cachedClip;
            }
            if (!string.IsNullOrEmpty(token) && _clips.TryGetValue(token, out cachedClip))
            {
                return cachedClip;
            }
            LoadTask ltask = _loadTasks.Find(t => t.IsSelf(url));
            if(ltask != null)
            {
                return await ltask.AddTask();
            }
            else
            {
                ltask = new LoadTask(url);
                _loadTasks.Add(ltask);
                cachedClip = new GifClip();
            }
            try
            {
                ETTaskCompletionSource tcs = new ETTaskCompletionSource();
                _loader.Load(url, (textures, loopCount, width, height, numBytes) =>
                {
                    cachedClip.frames = textures;
                    cachedClip.loopCount = loopCount;
                    cachedClip.width = width;
                    cachedClip.height = height;
                    _clips.Add(url, cachedClip);
                    // Stores the clip a second time under width, height and byte count joined as
                    // text, which is the key a caller can pass as token; for example a 64 by 32
                    // GIF of 1000 bytes gets "64321000".
                    _clips[string.Format("{0}{1}{2}", width, height, numBytes)] = cachedClip;
                    tcs.SetResult();
                });
                await tcs.Task;
            }
            catch(Exception e)
            {
                // If the load throws, the error is logged and the empty GifClip, with null frames
                // and zero sizes, is still returned and flushed to waiting callers; nothing is
                // cached for it.
                Log.Error(e.Message);
            }
            finally
            {
                // Runs on success and on failure, so joined callers always get a result and the
                // url can be loaded again.
                ltask.FlushResult(cachedClip);
                _loadTasks.Remove(ltask);
            }
            return cachedClip;
        }
    }
}
