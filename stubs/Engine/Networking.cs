/*
 * Stand-in for Unity's web request (host program, not rebuilt). It does the real transfer: http(s)
 * through HttpClient on a worker thread, file:// and plain paths from disk. The request is done
 * when isDone turns true; callers poll it each frame as they do in Unity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] received = Array.Empty<byte>();
        public byte[] data => this.received;
        /// <summary>
        /// The bytes are always decoded as UTF-8 here, while Unity takes the charset from the
        /// response's Content-Type and falls back to UTF-8 only when none is given.
        /// </summary>
        public string text => System.Text.Encoding.UTF8.GetString(this.received);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private static readonly HttpClient Client = new HttpClient();
        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        private readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private long received;
        private volatile bool done;

        public string url;
        public string method;
        public int timeout;
        public bool disposeCertificateHandlerOnDispose = true;
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone => this.done;
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref this.received);
        public float downloadProgress { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Head(string url) => new UnityWebRequest(url, "HEAD") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string url, Dictionary<string, string> form)
        {
            byte[] body = System.Text.Encoding.UTF8.GetBytes(string.Join("&", form.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value))));
            UnityWebRequest r = new UnityWebRequest(url, "POST") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(body) };
            r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return r;
        }

        public void SetRequestHeader(string name, string value) => this.requestHeaders[name] = value;

        public string GetResponseHeader(string name) => this.responseHeaders.TryGetValue(name, out string v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(this.Transfer);
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Abort() => this.cancel.Cancel();

        private async Task Transfer()
        {
            MemoryStream body = new MemoryStream();
            try
            {
                if (!this.url.StartsWith("http://") && !this.url.StartsWith("https://"))
                {
                    string path = this.url.StartsWith("file://") ? new Uri(this.url).LocalPath : this.url;
                    byte[] bytes = await File.ReadAllBytesAsync(path);
                    body.Write(bytes);
                    Interlocked.Exchange(ref this.received, bytes.Length);
                    this.responseCode = 200;
                }
                else
                {
                    if (this.timeout > 0 && this.timeout < int.MaxValue / 1000) this.cancel.CancelAfter(TimeSpan.FromSeconds(this.timeout));
                    HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(this.method), this.url);
                    if (this.uploadHandler != null) msg.Content = new ByteArrayContent(this.uploadHandler.data);
                    foreach (var kv in this.requestHeaders)
                    {
                        if (!msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value))
                        {
                            msg.Content ??= new ByteArrayContent(Array.Empty<byte>());
                            msg.Content.Headers.Remove(kv.Key);
                            msg.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                        }
                    }
                    using HttpResponseMessage resp = await Client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, this.cancel.Token);
                    this.responseCode = (long)resp.StatusCode;
                    foreach (var h in resp.Headers.Concat(resp.Content.Headers)) this.responseHeaders[h.Key] = string.Join(",", h.Value);
                    long total = resp.Content.Headers.ContentLength ?? -1;
                    using Stream s = await resp.Content.ReadAsStreamAsync(this.cancel.Token);
                    byte[] buffer = new byte[81920];
                    int n;
                    while ((n = await s.ReadAsync(buffer, this.cancel.Token)) > 0)
                    {
                        body.Write(buffer, 0, n);
                        Interlocked.Add(ref this.received, n);
                        if (total > 0) this.downloadProgress = body.Length / (float)total;
                    }
                    if (!resp.IsSuccessStatusCode)
                    {
                        this.error = $"HTTP/1.1 {(int)resp.StatusCode} {resp.ReasonPhrase}";
                        this.result = Result.ProtocolError;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                this.error = this.cancel.IsCancellationRequested ? "Request timeout" : "Request aborted";
                this.result = Result.ConnectionError;
            }
            catch (Exception e)
            {
                this.error = e.Message;
                this.result = Result.ConnectionError;
            }
            if (this.downloadHandler != null) this.downloadHandler.received = body.ToArray();
            if (this.error == null)
            {
                this.result = Result.Success;
                this.downloadProgress = 1;
            }
            this.done = true;
        }

        /// <summary>
        /// Only the cancellation source is released here: neither the download nor the upload
        /// handler is disposed, and disposeCertificateHandlerOnDispose is ignored. Unity's Dispose
        /// also disposes the handlers by default.
        /// </summary>
        public void Dispose() => this.cancel.Dispose();
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        public UnityWebRequestAsyncOperation(UnityWebRequest request) { this.webRequest = request; }
        public override bool isDone => this.webRequest.isDone;
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        public virtual bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>Loads a scene by name: the operation finishes on the host's next frame check.</summary>
    public static class SceneManager
    {
        public static Scene activeScene;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // The active scene changes at once, and the returned operation is already done with
            // progress 1, ignoring allowSceneActivation. In Unity the load runs over later frames,
            // isDone stays false until it finishes, and the scene becomes active only after
            // loading.
            activeScene = new Scene { name = sceneName };
            return new AsyncOperation { isDone = true, progress = 1 };
        }

        public static Scene GetActiveScene() => activeScene;
    }
}

namespace UnityEngine.Android
{
    /// <summary>Android runtime permissions: none is granted until the host grants it. A request for one not granted opens a dialog that keeps its callbacks until the host answers it, as the user would.</summary>
    public static class Permission
    {
        public const string Microphone = "android.permission.RECORD_AUDIO";
        public const string Camera = "android.permission.CAMERA";
        public const string FineLocation = "android.permission.ACCESS_FINE_LOCATION";
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";
        public static readonly HashSet<string> Granted = new HashSet<string>();
        public static readonly List<string> Requested = new List<string>();
        /// <summary>Open dialogs, oldest first: the permission asked for and the callbacks waiting for the answer.</summary>
        public static readonly List<(string permission, PermissionCallbacks callbacks)> Dialogs = new List<(string, PermissionCallbacks)>();

        public static bool HasUserAuthorizedPermission(string permission) => Granted.Contains(permission);
        public static void RequestUserPermission(string permission) => RequestUserPermissions(new[] { permission }, null);
        public static void RequestUserPermission(string permission, PermissionCallbacks callbacks) => RequestUserPermissions(new[] { permission }, callbacks);

        public static void RequestUserPermissions(string[] permissions, PermissionCallbacks callbacks)
        {
            foreach (string p in permissions)
            {
                Requested.Add(p);
                if (Granted.Contains(p)) callbacks?.Answer(p, true, false);
                else Dialogs.Add((p, callbacks));
            }
        }

        /// <summary>The user answers the oldest open dialog for the permission: granted, denied, or denied and don't ask again.</summary>
        public static void Answer(string permission, bool granted, bool dontAskAgain = false)
        {
            int i = Dialogs.FindIndex(d => d.permission == permission);
            PermissionCallbacks callbacks = Dialogs[i].callbacks;
            Dialogs.RemoveAt(i);
            if (granted) Granted.Add(permission);
            callbacks?.Answer(permission, granted, dontAskAgain);
        }
    }

    public class PermissionCallbacks
    {
        public event Action<string> PermissionGranted;
        public event Action<string> PermissionDenied;
        public event Action<string> PermissionDeniedAndDontAskAgain;

        internal void Answer(string p, bool granted, bool dontAskAgain)
        {
            if (granted) this.PermissionGranted?.Invoke(p);
            else if (dontAskAgain) this.PermissionDeniedAndDontAskAgain?.Invoke(p);
            else this.PermissionDenied?.Invoke(p);
        }
    }
}

namespace UnityEngine.iOS { internal static class Placeholder { } }
namespace UnityEngine.U2D { internal static class Placeholder { } }
namespace UnityEngine.Rendering { internal static class Placeholder { } }
