/*
 * The records GDownloadComponent keeps per URL: where a finished file lies, and a queued request
 * with its priority, retries, callback and waiting tasks.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class LocalDownloadItem
    {
        public string Url;
        public string SavePath;
        public string FileName;
    }

    public class RemoteDonwloadItem
    {
        public LocalDownloadItem baseInfo = new LocalDownloadItem();
        public DownloadPriority Priority = DownloadPriority.eNormal;
        public int RetryTimes;
        public bool IsDownloading;
        public GDownCallbackDelegate finishCallback;
        public List<ETTaskCompletionSource<byte[]>> tscs = new List<ETTaskCompletionSource<byte[]>>();
    }
}
