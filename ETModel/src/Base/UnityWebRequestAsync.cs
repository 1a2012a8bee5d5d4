/*
 * Awaitable UnityWebRequest, completed from its update system once the request is done. GET and
 * ranged GET fail their task on a transfer error; HEAD completes either way so the caller can read
 * the result.
 */
using System;
using UnityEngine.Networking;

namespace ETModel
{
    [ObjectSystem]
    public class UnityWebRequestUpdateSystem : UpdateSystem<UnityWebRequestAsync>
    {
        public override void Update(UnityWebRequestAsync self)
        {
            self.Update();
        }
    }

    public class UnityWebRequestAsync : Component
    {
        public UnityWebRequest Request;

        /// <summary>
        /// A caller sets this to abandon the request. The next Update then fails the task with a
        /// cancel exception, even if the transfer has not finished.
        /// </summary>
        public bool isCancel;

        private ETTaskCompletionSource tcs;

        private bool throwOnError;

        /// <summary>
        /// downloadedBytes is a ulong and is cast to long here. The value is 0 while no request has
        /// been sent.
        /// </summary>
        public long ByteDownloaded => (long)(this.Request?.downloadedBytes ?? 0);

        public void Update()
        {
            if (this.tcs == null)
            {
                return;
            }
            // tcs is cleared before the task is completed. A continuation may call Send on this
            // component and set a new tcs, and a clear made afterwards would erase it.
            ETTaskCompletionSource t = this.tcs;
            if (this.isCancel)
            {
                this.tcs = null;
                t.SetException(new Exception($"request cancel: {this.Request.url}"));
                return;
            }
            if (!this.Request.isDone)
            {
                return;
            }
            this.tcs = null;
            // Only requests sent with throwOnError fail here. HEAD passes false, so its awaiter
            // reads Request.error itself.
            if (this.throwOnError && !string.IsNullOrEmpty(this.Request.error))
            {
                t.SetException(new Exception($"request error: {this.Request.url} {this.Request.error}"));
                return;
            }
            t.SetResult();
        }

        /// <summary>
        /// Holds one request at a time. A second Send replaces Request and tcs, and the earlier
        /// task is never completed.
        /// </summary>
        private ETTask Send(UnityWebRequest request, int timeout, bool throwOnError)
        {
            this.Request = request;
            this.Request.timeout = timeout;
            this.throwOnError = throwOnError;
            this.tcs = new ETTaskCompletionSource();
            this.Request.SendWebRequest();
            return this.tcs.Task;
        }

        /// <summary>
        /// A timeout of 0 means UnityWebRequest applies no timeout to this download.
        /// </summary>
        public ETTask DownloadAsync(string url) => this.Send(UnityWebRequest.Get(url), 0, true);

        public ETTask Head(string url, int timeout) => this.Send(UnityWebRequest.Head(url), timeout, false);

        /// <summary>Fetches bytes start to end, both included.</summary>
        public ETTask DownloadFragmentAsync(string url, long start, long end, int timeout)
        {
            UnityWebRequest request = UnityWebRequest.Get(url);
            // With start 0 and end 1023, the header asks for the first 1024 bytes.
            request.SetRequestHeader("Range", $"bytes={start}-{end}");
            return this.Send(request, timeout, true);
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            base.Dispose();
            // Disposes the request and resets the cancel flag. A pending task is dropped without
            // being completed.
            this.Request?.Dispose();
            this.Request = null;
            this.tcs = null;
            this.isCancel = false;
        }
    }
}
