/*
 * Downloads remote files to local storage in ranged fragments and hands the bytes to callbacks or
 * awaitable tasks. Every Load call builds a request item for LoadItem. LoadItem serves the request
 * from disk when the URL is in the finished list. Otherwise HandleDownloadItem merges it into a
 * tracked entry for that URL or inserts it into the priority queue. StartDownload loops drain that
 * shared queue from the front. DoDownload reads the size with a HEAD request, writes fragments to
 * a non-colliding file and appends the URL and path to a list file, which Init reads back on
 * startup.
 */
using System; 
using System.Collections.Generic;
using System.IO; 
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;

namespace ETModel
{
    [ObjectSystem]
    public class GDownloadComponentAwakeSystem : AwakeSystem<GDownloadComponent>
    {
        public override void Awake(GDownloadComponent self)
        {
            self.Awake();
        }
    }

    /// <summary>
    /// Each URL has at most one entry in _curDownloadingDict from queueing until it finishes or
    /// errors, which is what lets duplicate requests share one download.
    /// </summary>
    public class GDownloadComponent : Component
    {
        //默认下载路径
        public static string DEFAULT_SAVE_PATH = Application.persistentDataPath + "/download/";
        public static string DEFAULT_IMG_SAVE_PATH = Application.persistentDataPath + "/download/images/";
        public static string DEFAULT_QR_IMG_SAVE_PATH = Application.persistentDataPath + "/download/qr_images/";


        //已下载的文件列表
        private static string _downloadedListFilePath = Application.persistentDataPath + "/download/" + "downloadFileList";
        /// <summary>
        /// Maps URL to the full saved path; GenerateRealSaveFileName searches its values so a new
        /// download avoids a path already recorded for another URL.
        /// </summary>
        private Dictionary<string, string> _finishedUrlPathDict = new Dictionary<string, string>();
        /// <summary>
        /// Maps URL to its directory and file name; LoadItem checks it to serve repeat requests
        /// from disk, and GetSavePath reads it.
        /// </summary>
        private Dictionary<string, LocalDownloadItem> _finishedItemsDict = new Dictionary<string, LocalDownloadItem>();

        //下载重试次数
        private static int MAX_RETRY_TIMES = 1;

        //http请求超时时间
        private static int TIME_OUT = 5;

        //分段下载时每段的下载大小
        private static int MAX_DOWNLOAD_SIZE = 1000000;

        /// <summary>
        /// Pending items in start order; StartDownload removes from index 0, and HandleDownloadItem
        /// inserts by priority.
        /// </summary>
        private List<RemoteDonwloadItem> _downLoadQueue = new List<RemoteDonwloadItem>();
        /// <summary>
        /// Holds every request from the moment it is queued until it completes or errors, including
        /// items still waiting in the queue, so its Count is not only active transfers.
        /// </summary>
        private Dictionary<string, RemoteDonwloadItem> _curDownloadingDict = new Dictionary<string, RemoteDonwloadItem>();
        /// <summary>
        /// Compared in LoadItem against _curDownloadingDict.Count, which already includes the new
        /// item, to decide whether to start another StartDownload loop.
        /// </summary>
        private int _maxDownloadItemNum = 5;

        
        /// <summary>
        /// Init must run before any Load so that downloads finished in earlier sessions are known.
        /// </summary>
        public void Awake()
        {
            Init();
        }

        /// <summary>
        /// The Load overloads differ only in which of save path and priority they set; LoadItem
        /// fills a missing path and file name, and the priority otherwise keeps the new item's
        /// starting value.
        /// </summary>
        public void Load(string url, GDownCallbackDelegate callback)
        {
            var item = new RemoteDonwloadItem();
            item.baseInfo.Url = url;
            item.finishCallback = callback;
            LoadItem(item);
        }

        public void Load(string url, DownloadPriority priority, GDownCallbackDelegate callback)
        {
            var item = new RemoteDonwloadItem();
            item.baseInfo.Url = url;
            item.Priority = priority;
            item.finishCallback = callback;
            LoadItem(item);
        }

        public void Load(string url, string savepath, GDownCallbackDelegate callback)
        {
            var item = new RemoteDonwloadItem();
            item.baseInfo.Url = url;
            item.baseInfo.SavePath = savepath;
            item.finishCallback = callback;
            LoadItem(item);
        }

        public void Load(string url, string savePath, DownloadPriority priority, GDownCallbackDelegate callback)
        {
            var item = new RemoteDonwloadItem();
            item.baseInfo.Url = url;
            item.baseInfo.SavePath = savePath;
            item.Priority = priority;
            item.finishCallback = callback;
            LoadItem(item);
        }

        /// <summary>
        /// 异步等待文件下载完成
        /// </summary>
        /// <param name="savePath"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public ETTask<byte[]> LoadAsync(string url, string savePath = null, DownloadPriority priority = DownloadPriority.eNormal)
        {
            // The task completes with the file bytes on success and with null after the final
            // failure, because OnDownloadError calls SetResult(null) rather than failing the task,
            // so callers must check for null.
            ETTaskCompletionSource<byte[]> tcs = new ETTaskCompletionSource<byte[]>();
            var item = new RemoteDonwloadItem();
            item.baseInfo.Url = url;
            item.baseInfo.SavePath = savePath;
            item.Priority = priority;
            // HandleDownloadItem carries over only tscs[0] when merging, which covers this item
            // because it holds this single completion source.
            item.tscs.Add(tcs);
            LoadItem(item);
            return tcs.Task;
        }


        /// <summary>
        /// Entry point for every request and also for retries from OnDownloadError: fills defaults,
        /// tries the finished list, then queues the item and possibly starts a loop.
        /// </summary>
        public void LoadItem(RemoteDonwloadItem item)
        {
            // Save paths are joined to file names by plain concatenation, so a caller-supplied
            // path needs a trailing separator like the default.
            if (string.IsNullOrEmpty(item.baseInfo.SavePath))
            {
                item.baseInfo.SavePath = DEFAULT_SAVE_PATH;
            }

            // A missing file name becomes TimeHelper.Now followed by a random number, with no
            // extension; GenerateRealSaveFileName later appends _1, _2 and so on if that name is
            // taken.
            if (string.IsNullOrEmpty(item.baseInfo.FileName))
            {
                var fileId = RandomHelper.RandomNumber(0, 100000);
                item.baseInfo.FileName = string.Format("{0}{1}", TimeHelper.Now, fileId);
            }

            // A finished URL is served from disk without touching the queue; if the file is gone
            // or unreadable, the request falls through and is downloaded again.
            if (_finishedItemsDict.ContainsKey(item.baseInfo.Url))
            {
                var item_finish = _finishedItemsDict[item.baseInfo.Url];
                string localPath = item_finish.SavePath + item_finish.FileName;
                var content = TryLoadFromLocalStorage(localPath);
                if (content != null)
                {
                    if (item.finishCallback != null)
                    {  
                        item.finishCallback(true, content);
                    }
             
                    foreach (var tcs in item.tscs)
                    {
                        tcs.SetResult(content);
                    }
                    return;
                }
                else
                {
                    Log.Warning("load file from local fail 【url=" + item.baseInfo.Url + "==>localpath=" + item.baseInfo.SavePath + "】");
                }
            }

            // HandleDownloadItem returns false for a URL already tracked, so a merged duplicate
            // starts no loop. Otherwise a loop starts only while the tracked count, the new item
            // included, stays below the limit. With the default of 5, a fifth tracked URL is
            // queued but waits for a running loop to reach it.
            if (HandleDownloadItem(item) && _maxDownloadItemNum > _curDownloadingDict.Count && !item.IsDownloading)
            {
                // Started without awaiting; each loop drains the same shared queue, so several
                // loops can pull items side by side.
                StartDownload().Coroutine();
            }
        }

        /// <summary>
        /// A change affects only later LoadItem calls; loops already running keep draining the
        /// queue regardless.
        /// </summary>
        public int MaxDownloadItemNum
        {
            get
            {
                return _maxDownloadItemNum;
            }
            set
            { 
                _maxDownloadItemNum = value;
            }
        }

        /// <summary>
        /// Clears the queue and the in-flight map before reloading the finished list, so any
        /// request tracked earlier is dropped without its callbacks being called.
        /// </summary>
        private void Init()
        {
            _curDownloadingDict.Clear();
            _downLoadQueue.Clear();
            InitDownloadedDict();
        }

        private void InitDownloadedDict()
        {
            // The list file lives inside this directory, and the FileStream below would throw on a
            // missing directory.
            if (!Directory.Exists(DEFAULT_SAVE_PATH))
            {
                Directory.CreateDirectory(DEFAULT_SAVE_PATH);
            }


            LogEx.LogInfo(this, "file list path=" + _downloadedListFilePath);
            _finishedItemsDict.Clear();
            _finishedUrlPathDict.Clear();
 

            // OpenOrCreate makes an empty list file on first run, which reads as an empty string
            // and loads nothing.
            using (FileStream fs = new FileStream(_downloadedListFilePath, FileMode.OpenOrCreate, FileAccess.Read))
            {
                var bytes = new byte[(int)fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                var content = System.Text.Encoding.UTF8.GetString(bytes);
                if (!string.IsNullOrEmpty(content))
                {
                    // The empty piece after the final newline, and any line without ';', yields
                    // fewer than two fields and is skipped.
                    var items = content.Split('\n');
                    foreach (var pair_str in items)
                    {
                        var items_s = pair_str.Split(';');
                        if (items_s.Length >= 2)
                        {
                            // Splits at the last '/', keeping the slash on the directory:
                            // "/data/download/a_1.png" gives SavePath "/data/download/" and
                            // FileName "a_1.png". With no '/', index is -1, so SavePath is empty
                            // and FileName is the whole string.
                            var index = items_s[1].LastIndexOf('/');
                            var filename = items_s[1].Substring(index + 1);
                            var path = items_s[1].Substring(0, index + 1);
 
                            LocalDownloadItem item = null;
                            // A URL listed more than once keeps one entry that is updated in
                            // place, so the last line for it wins.
                            if (!_finishedItemsDict.ContainsKey(items_s[0]))
                            {
                                item = new LocalDownloadItem();
                                _finishedItemsDict.Add(items_s[0], item);
                                _finishedUrlPathDict.Add(items_s[0], items_s[1]);
                            }
                            else
                            {
                                item = _finishedItemsDict[items_s[0]];
                                _finishedUrlPathDict[items_s[0]] = items_s[1];
                            }
                            item.Url = items_s[0];
                            item.SavePath = path;
                            item.FileName = filename;
                        }
                    } 
                }
            }
        }

        /// <summary>
        /// 尝试从本地路径直接加载文件
        /// </summary>
        /// <param name="path">完整路径名【包含文件名】</param>
        /// <returns></returns>
        private byte[] TryLoadFromLocalStorage(string path)
        {
            // Returns null instead of throwing when the file is missing or reading fails, which
            // LoadItem treats as a cue to download again.
            try
            {
                if (!FileHelper.CheckFileExists(path))
                {
                    LogEx.LogWarning(this, "cant find file from local path=" + path);
                    return null;
                }

                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    int fileLength = (int)fs.Length;
                    byte[] data = new byte[fileLength];
                    fs.Read(data, 0, fileLength);
                    fs.Close();
                    return data;
                }
            }
            catch (Exception e)
            {
                LogEx.LogError(this, e);
                return null;
            }
        }

        /// <summary>
        /// Items are awaited one at a time, so each loop runs one download at a time. The loop ends
        /// once the queue is empty, and the next LoadItem under the limit starts a fresh one.
        /// </summary>
        private async ETVoid StartDownload()
        {
            while (_downLoadQueue.Count != 0)
            {
                RemoteDonwloadItem item = _downLoadQueue[0];
                _downLoadQueue.RemoveAt(0);
                if (item.RetryTimes > MAX_RETRY_TIMES)
                {
                    continue;
                }

                await DoDownload(item);
            }
        }
         
 

        /// <summary>
        /// Runs the size query, file naming, fragment loop and completion in that order; HTTP
        /// errors and exceptions each end in OnDownloadError.
        /// </summary>
        private async ETTask DoDownload(RemoteDonwloadItem item)
        {
            try
            { 
                item.IsDownloading = true; 

                // A caller-supplied save path may not exist yet.
                if (!System.IO.Directory.Exists(item.baseInfo.SavePath))
                {
                    System.IO.Directory.CreateDirectory(item.baseInfo.SavePath);
                }
                long localContentLength = -1L;

                string stringUrl = item.baseInfo.Url;

                //发送0字节数据，获取文件总大小 ， 获取文件大小的头和下载一个一样长的文件体 
                using (var unityWebRequest = ComponentFactory.Create<UnityWebRequestAsync>(true))
                {
                    // The HEAD result bounds the fragment loop; a failure here reaches
                    // OnDownloadError before any file is created.
                    await unityWebRequest.Head(stringUrl, TIME_OUT);
                    if (unityWebRequest.Request.result == UnityWebRequest.Result.Success)
                    {
                        // A missing or non-numeric Content-Length makes long.Parse throw, which
                        // the outer catch routes to OnDownloadError.
                        localContentLength=long.Parse( unityWebRequest.Request.GetResponseHeader("Content-Length"));
                        // A zero size is reported as an error, since the completion block below
                        // requires a positive size.
                        if (localContentLength == 0)
                        {
                            OnDownloadError(item, "Content-Length 0");
                            return;
                        }
                    }
                    else
                    {
                        OnDownloadError(item, unityWebRequest.Request.error);
                        return;
                    }
                }
                //防止下载到损坏的文件
                var realSaveFileName = GenerateRealSaveFileName(item.baseInfo.SavePath, item.baseInfo.FileName);
                // The chosen name is written back so the list file and finished dictionaries
                // record the name actually used, which may differ from the requested one.
                string fileName = item.baseInfo.SavePath + realSaveFileName;
                item.baseInfo.FileName = realSaveFileName;
                using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    // 跳过已经下载的部分
                    long startIndex = fs.Length;
                    if (startIndex < localContentLength)
                    {
                        fs.Seek(startIndex, SeekOrigin.Begin);
                    }
                    while (startIndex < localContentLength)
                    {
                        using (var unityWebRequest = ComponentFactory.Create<UnityWebRequestAsync>(true))
                        {
                            // Each fragment asks for up to MAX_DOWNLOAD_SIZE bytes, clamped to the
                            // total: for 2,500,000 bytes the bounds passed are 0–1,000,000,
                            // 1,000,000–2,000,000 and 2,000,000–2,500,000.
                            long endPos = startIndex + MAX_DOWNLOAD_SIZE;
                            long finalDownLoadNeedLength = endPos > localContentLength ? localContentLength : endPos;
                            await unityWebRequest.DownloadFragmentAsync(stringUrl, startIndex, finalDownLoadNeedLength, TIME_OUT);
                            if (unityWebRequest.Request.result == UnityWebRequest.Result.Success)
                            { 
                                var bytes = unityWebRequest.Request.downloadHandler.data; 
                                fs.Write(bytes, 0, bytes.Length);

                                // Advances by the bytes actually received rather than the span
                                // requested, so a short response is followed by a request starting
                                // where it ended.
                                startIndex += (long)unityWebRequest.Request.downloadedBytes;
                                fs.Flush(true);
                            }
                            else
                            {
                                // After OnDownloadError has re-queued or failed the item, break
                                // leaves startIndex short of the total, so the completion block
                                // below is skipped and callbacks are not fired twice.
                                OnDownloadError(item, unityWebRequest.Request.error);
                                break;
                            }
                        }
                        // Pauses 100 ms between successful fragments; the break above skips it.
                        await TimerComponent.inst.WaitAsync(100);
                    }
                    // Requires a positive size; a zero Content-Length was reported as an error above.
                    if (localContentLength > 0 && startIndex >= localContentLength)
                    {
                        item.IsDownloading = false;
                        // Removed before callbacks run, and the finished entry is added first, so
                        // a Load for the same URL made inside a callback is served from disk
                        // rather than merged.
                        _curDownloadingDict.Remove(item.baseInfo.Url);

                        // The bytes were written across fragments and not kept in memory, so the
                        // whole file is read back from the start.
                        fs.Seek(0, SeekOrigin.Begin);
                        byte[] bytes = new byte[(int)fs.Length];
                        fs.Read(bytes, 0, bytes.Length);
                        fs.Close();
                        // Appends a line even when the URL already has one; the later line wins on
                        // the next InitDownloadedDict.
                        OnDownLoadFishUpdateFileList(item);

                        // An existing entry, left from a URL whose file could not be read back in
                        // LoadItem, keeps pointing at the old path until the list is reloaded.
                        if (!_finishedItemsDict.ContainsKey(item.baseInfo.Url))
                        {
                            _finishedItemsDict.Add(item.baseInfo.Url, item.baseInfo);
                            _finishedUrlPathDict.Add(item.baseInfo.Url, fileName);
                        }

                        if (item.finishCallback != null)
                        {
                            item.finishCallback(true, bytes);
                        }
               
                        foreach (var tcs in item.tscs)
                        {
                            tcs.SetResult(bytes);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions, including file I/O errors and a bad Content-Length, take the same
                // retry-or-fail path as HTTP errors.
                OnDownloadError(item, e.ToString());
            }
        }

        private void OnDownloadError(RemoteDonwloadItem item, string reason)
        {
            // Removed first so that LoadItem below sees the URL as untracked and queues the item
            // again instead of merging it into itself.
            _curDownloadingDict.Remove(item.baseInfo.Url);
            // With MAX_RETRY_TIMES of 1 and RetryTimes starting at 0, the first error re-queues
            // the item with its callbacks and tasks, and the second reports failure.
            if (MAX_RETRY_TIMES > item.RetryTimes)
            {
                item.RetryTimes++;
                LoadItem(item);
            }
            else
            {
                // Failure reaches callbacks as (false, null) and tasks as a null result; the error
                // is logged whether or not a retry follows.
                if (item.finishCallback != null)
                {
                    item.finishCallback(false, null);
                } 
                foreach (var tcs in item.tscs)
                {
                    tcs.SetResult(null);
                }
            }

            LogEx.LogError(this, "<color='RED'>下载" + item.baseInfo.Url + "失败，" + reason + "</color>");
        }


        /// <summary>
        /// DoDownload calls this once per completed download to append the item's URL and full path
        /// to the list file.
        /// </summary>
        public void OnDownLoadFishUpdateFileList(RemoteDonwloadItem item)
        { 
             AddItemToFile(item.baseInfo, _downloadedListFilePath);
        }

        /// <summary>
        /// 处理传进来的下载文件，防止重复加入，并排序
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool HandleDownloadItem(RemoteDonwloadItem item)
        {
            //防止重复加入
            if (_curDownloadingDict.ContainsKey(item.baseInfo.Url))
            {
                // A URL already queued or downloading absorbs the new request: the new callback is
                // chained and its first task added, while the existing item's save path and
                // priority stay unchanged.
                RemoteDonwloadItem itemContent = _curDownloadingDict[item.baseInfo.Url];
                item.IsDownloading = itemContent.IsDownloading;
                if (item.finishCallback != null)
                {
                    // The += inside the ternary already stores the combined delegate, so the outer
                    // assignment writes back the same value.
                    itemContent.finishCallback = itemContent.finishCallback == null ? item.finishCallback : itemContent.finishCallback += item.finishCallback;
                }

                if (item.tscs.Count > 0)
                {
                    itemContent.tscs.Add(item.tscs[0]);
                }

                if (itemContent.baseInfo.SavePath != item.baseInfo.SavePath)
                {
                    LogEx.LogWarning(this, "<color='RED'>this file【" + item.baseInfo.Url + "】 has diffrient save path!!!!,please check");
                }

                return false;
            }

            // targetIndex ends as the first waiting entry whose Priority compares lower by the
            // enum's underlying value. For example, queued values [2, 0, 0] and a new item of 1
            // give targetIndex 1, so the queue becomes [2, 1, 0, 0]. With no lower entry, the item
            // goes to the end.
            int targetIndex = -1;
            RemoteDonwloadItem itemContentRemove = null;
            for (int i = 0; i < _downLoadQueue.Count; i++)
            {
                RemoteDonwloadItem itemTemp = _downLoadQueue[i];
                if (targetIndex == -1 && !itemTemp.IsDownloading && itemTemp.Priority < item.Priority)
                {
                    targetIndex = i;
                }
                // A queued entry with the same URL hands its callback and first task to the new
                // item, which replaces it only in the insert-by-index branch below.
                if (itemTemp.baseInfo.Url == item.baseInfo.Url)
                {
                    itemContentRemove = itemTemp;
                    item.IsDownloading = itemTemp.IsDownloading;
                    if (itemTemp.finishCallback != null)
                    {
                        if (item.finishCallback == null)
                        {
                            item.finishCallback = itemTemp.finishCallback;
                        }
                        else
                        {
                            item.finishCallback += itemTemp.finishCallback;
                        }
                    }

                    if (itemTemp.tscs.Count > 0)
                    {
                        item.tscs.Add(itemTemp.tscs[0]);
                    }
                     
                    if (itemTemp.baseInfo.SavePath != item.baseInfo.SavePath)
                    {
                        LogEx.LogWarning(this, "<color='RED'>this file【" + item.baseInfo.Url + "】 has diffrient save path!!!!,please check");
                    }
                }
            }

            if (targetIndex == -1)
            {
                _downLoadQueue.Add(item);
            }
            else
            {
                _downLoadQueue.Insert(targetIndex, item);
                if (itemContentRemove != null)
                {
                    _downLoadQueue.Remove(itemContentRemove);
                }
            }

            // Dictionary.Add would throw on a duplicate URL, which the early return above rules
            // out.
            _curDownloadingDict.Add(item.baseInfo.Url, item);
            return true;
        }

        private void AddItemToFile(LocalDownloadItem item, string file)
        {
            using (FileStream fs = new FileStream(file, FileMode.Append, FileAccess.Write))
            {
                // Writes the "url;fullpath" line InitDownloadedDict parses; a URL containing ';'
                // or a newline would not parse back intact.
                byte[] arr = StringHelper.ToByteArray(item.Url + ";" + item.SavePath + item.FileName + "\n");
                fs.Write(arr, 0, arr.Length);
                fs.Flush();
                fs.Close();
            }
        }


        /// <summary>
        /// Bumps a number after the last '_' and recurses until the name under savePath neither
        /// exists on disk nor is recorded in the finished list.
        /// </summary>
        private string GenerateRealSaveFileName(string savePath, string expectedFileName)
        {
            var expectedPath = savePath + expectedFileName;
            // A recorded path counts as taken even if its file was deleted, so names are not
            // reused while the list still points at them.
            if (!(_finishedUrlPathDict.ContainsValue(expectedPath) || FileHelper.CheckFileExists(expectedPath)))
            {
                return expectedFileName;
            } 
            int underscorePos = expectedFileName.LastIndexOf('_');
            int pos = expectedFileName.LastIndexOf('.');
            // With an underscore, the digits between it and the extension are incremented:
            // "img_3.png" gives "img_4.png", and "img_.png" gives "img_1.png" because the number
            // defaults to 0.
            if (underscorePos >= 0)
            {
                try
                {
                    string tail = "";
                    string num = "0";
                    if (pos >= 0)
                    {
                        tail = expectedFileName.Substring(pos);
                        if (pos > underscorePos + 1)
                        {
                            num = expectedFileName.Substring(underscorePos + 1, pos - underscorePos - 1);
                        }
                    }
                    else
                    {
                        num = expectedFileName.Substring(underscorePos + 1);
                    }
                    // Non-digit text after the underscore, or a number too large for int, makes
                    // Convert.ToInt32 throw and lands in the catch.
                    int file_id = Convert.ToInt32(num);
                    file_id += 1;
                    expectedFileName = expectedFileName.Substring(0, expectedFileName.LastIndexOf('_') + 1);
                    expectedFileName = expectedFileName + file_id + tail;
                    return GenerateRealSaveFileName(savePath, expectedFileName);
                }
                catch (Exception)
                {
                    //无法从末尾的下横线后从解析出文件后缀
                    if (pos > 0)
                    {
                        // The fallback inserts "_1" before the extension, so "a_b.png" becomes
                        // "a_b_1.png", and returns it without the recursive check.
                        expectedFileName = expectedFileName.Insert(pos, "_1");
                    }
                    else
                    {
                        expectedFileName += "_1";
                    }
                    return expectedFileName;
                }
            }
            else
            {
                // Adds "_1" before the last '.' or at the end, then recursion takes the underscore
                // path: "img.png" becomes "img_1.png", then "img_2.png" if that is taken. A
                // leading '.' (pos 0) counts as no extension, so ".cfg" becomes ".cfg_1".
                if (pos > 0)
                {
                    expectedFileName = expectedFileName.Insert(pos, "_1");
                }
                else
                {
                    expectedFileName += "_1";
                }
                return GenerateRealSaveFileName(savePath, expectedFileName);
            }
        }

        /// <summary>
        /// Returns the full recorded path for a finished URL, or an empty string for an unknown
        /// one; it does not check that the file still exists.
        /// </summary>
        public string GetSavePath(string url)
        {
            string savePath = "";
            if (_finishedItemsDict.ContainsKey(url))
            {
                var item = _finishedItemsDict[url];
                savePath = item.SavePath + item.FileName;
            }

            return savePath;
        }
    }
}
