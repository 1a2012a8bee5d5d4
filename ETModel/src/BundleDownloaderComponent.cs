/*
 * Decides at startup whether the client must reinstall its package, refresh the hotfix resource
 * folder, or do nothing, and then does that work. CheckUpdate reads the version text asset, the
 * Version.txt in the package and in the hotfix folder, and the server's init parameters, then
 * turns them into an EUpdateType stored in updateType. StartAsync reads that state. For a package
 * update it runs the APK download and install flow; otherwise it fetches the remote Version.txt,
 * prunes the hotfix folder and queues every changed file. DownloadAsync drains that queue into the
 * hotfix folder, while DownloadBytes and Progress report how far it got. The static version
 * configs and initParams are shared, so CheckUpdate must run before the other two.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using FairyGUI;
namespace ETModel
{
	/// <summary>
	/// 下载组件
	/// </summary>
	public class BundleDownloaderComponent: Component
	{
		/// <summary>
		/// Outcome of CheckVersionNeedUpdate; CheckUpdate maps Skip and ClearHotfix to "no download
		/// needed" and every other value to "download needed".
		/// </summary>
		private enum EUpdateType
		{
			Skip,
			Hotfix,
			ApkUpdate,
			ClearAndUpdateHotfix,//清除Hotfix目录并重新下载
			ClearHotfix,//清除Hotfix目录, 不重新下载
		}
		/// <summary>
		/// Base URL of the server-side resource folder; it is built from initParams.url, so it is
		/// only meaningful after LoadInitParams has filled that field.
		/// </summary>
		public static string remoteStreamingAssets { get { return GlobalConfigComponent.Instance.GlobalProto.GetUrl(initParams.url) + "StreamingAssets/"; } }


		/// <summary>
		/// Filled by CheckUpdate and shared statically: the package's own version text plus the
		/// Version.txt configs read from the package and from the hotfix folder; either config may
		/// be null when its file could not be read.
		/// </summary>
		public static string appVersion;
		public static VersionConfig localstreamingVersionConfig;
		public static VersionConfig hotfixstreamingVersionConfig;

		/// <summary>
		/// Server's Version.txt, loaded by LoadRemoteResConfig; StartAsync, CleanOldFiles and
		/// DownloadBytes read its FileInfoDict, so it has to be loaded before they need it.
		/// </summary>
		private VersionConfig remoteVersionConfig;

		public const string VersionFile = "Version.txt";

		/// <summary>
		/// Set by CheckUpdate and read by StartAsync, which is why CheckUpdate has to be called
		/// first.
		/// </summary>
		private EUpdateType updateType;

		/// <summary>
		/// Server init parameters (resource url, target version, forced package version, package
		/// url and MD5), filled in place by LoadInitParams.
		/// </summary>
		public static readonly HttpReqInitConfig initParams = new HttpReqInitConfig();

		/// <summary>
		/// 检测资源
		/// </summary>
		/// <returns>是否需要更新</returns>
		public async ETTask<bool> CheckUpdate()
		{
			LogEx.LogInfo(this, "Start Check Update...");

			// In review mode the whole check is skipped and no update is reported.
			if (GlobalConfigComponent.Instance.IsReview)
			{
				Log.Info("CheckUpdate is InPreview, so returned false");
				return false;
			}

			appVersion = LoadAppVersion();
			localstreamingVersionConfig = await LoadApkResVersionConfig();
            // A missing config becomes an empty version string, which CheckVersionNeedUpdate
            // treats as "no resources here".
            string apkResVersion = localstreamingVersionConfig?.Version ?? "";

            hotfixstreamingVersionConfig = await LoadHotfixResVersionConfig();
            string hotfixResVersion = hotfixstreamingVersionConfig?.Version ?? "";

			// When the package version equals VersionConfig.NewVersion(999), both resource
			// versions are forced to the package version, and configs are created if none were
			// read, so both resource versions read as the package version.
			if (appVersion == VersionConfig.NewVersion(999))
            {
                apkResVersion = appVersion;
                hotfixResVersion = appVersion;
                if (localstreamingVersionConfig != null)
                    localstreamingVersionConfig.Version = apkResVersion;
                else
                    localstreamingVersionConfig = new VersionConfig() { Version = apkResVersion };

                if (hotfixstreamingVersionConfig != null)
                    hotfixstreamingVersionConfig.Version = hotfixResVersion;
                else
                    hotfixstreamingVersionConfig = new VersionConfig() { Version = hotfixResVersion };
            }

            LogEx.LogWarning(this, $"cur  AppType={GlobalConfigComponent.Instance.appType}  " + "appVersion=" + appVersion + "  apkResVersion=" + apkResVersion +
                  "  hotfixResVersion=" + hotfixResVersion);

            // Resets the byte counter that DownloadBytes falls back on when no bundle request is
            // in flight.
            this.DownloadedSize = 0;
			// LoadInitParams keeps retrying until the server answers, so execution only continues
			// once the request has gone through.
			await LoadInitParams();

			// In that same special version case the remote config replaces the hotfix config but
			// keeps the forced version string; LoadRemoteResConfig throws if the remote file
			// cannot be fetched.
			if (appVersion == VersionConfig.NewVersion(999) && !string.IsNullOrEmpty(initParams.url))
			{
				await LoadRemoteResConfig();

                BundleDownloaderComponent.hotfixstreamingVersionConfig = this.remoteVersionConfig;
				BundleDownloaderComponent.hotfixstreamingVersionConfig.Version = hotfixResVersion;
			}

			this.updateType = CheckVersionNeedUpdate(appVersion, apkResVersion, hotfixResVersion);
			LogEx.LogInfo(this, $"- Version updateType: {this.updateType}");

			// The hotfix folder is created before any branch so that later reads and writes find
			// it.
			FileHelper.CreateDirectories(PathHelper.AppHotfixResPath);
			switch(updateType)
			{
				case EUpdateType.Skip:
					return false;
				// ClearHotfix empties the hotfix folder right here and reloads its config, which
				// comes back null because Version.txt is deleted too; the caller is told no
				// download is needed.
				case EUpdateType.ClearHotfix:
				{
					CleanOldFiles(this.updateType, BundleDownloaderComponent.localstreamingVersionConfig, BundleDownloaderComponent.hotfixstreamingVersionConfig);
					BundleDownloaderComponent.hotfixstreamingVersionConfig = await LoadHotfixResVersionConfig();
					return false;
				}
				default:
					return true;
			}
		}

		/// <summary>
		/// Compares dotted numeric versions part by part and returns the first non-zero difference,
		/// or 0 if all shared parts match. Equal strings give 0 before the empty checks, and an
		/// empty side counts as lower. Example: "1.10" against "1.9" gives 10 - 9 = 1; "1.2"
		/// against "1.2.3" gives 0 because only the first two parts are compared. A part that is
		/// not a number makes Convert.ToInt32 throw.
		/// </summary>
		static int VersionCompare(string v1, string v2)
		{
			if (v1 == v2)
				return 0;
			if (string.IsNullOrEmpty(v1))
				return -1;
			if (string.IsNullOrEmpty(v2))
				return 1;
			string[] arr1 = v1.Split('.');
			string[] arr2 = v2.Split('.');
			for (int i = 0; i < Math.Min(arr1.Length, arr2.Length); i++)
			{
				int a1 = Convert.ToInt32(arr1[i]);
				int a2 = Convert.ToInt32(arr2[i]);
				if (a1 != a2)
					return a1 - a2;
			}
			return 0;
		}

		#region 下载器实现
		/// <summary>
		/// 需要下载文件的总大小
		/// </summary>
		public long TotalSize;
		/// <summary>
		/// 下载已下载的文件大小
		/// </summary>
		public long DownloadedSize;

		// 下载中的bundle和已下好的bundle
		public Queue<string> bundles = new Queue<string>();
		/// <summary>
		/// Names of files already written by DownloadAsync; DownloadBytes sums their remote sizes.
		/// </summary>
		public HashSet<string> downloadedBundles = new HashSet<string>();

		/// <summary>
		/// Name of the file currently being fetched, or empty between files; DownloadAsync treats
		/// an empty queue plus an empty name as already finished.
		/// </summary>
		public string downloadingBundle = "";
		/// <summary>
		/// Live request for the current bundle, cleared after each file is saved; DownloadBytes
		/// reads its partial byte count while it is set.
		/// </summary>
		internal UnityWebRequestAsync webRequest;
		/// <summary>
		/// Bytes done so far: the remote sizes of finished bundles plus the in-flight request's
		/// bytes, or DownloadedSize when no bundle request is active, which is how the APK flow
		/// reports progress. Returns 0 while TotalSize is 0.
		/// </summary>
		public long DownloadBytes
		{
			get
			{
				if (TotalSize == 0)
				{
					return 0;
				}
				long downloadBytes = 0;
				foreach (string savedBundle in this.downloadedBundles)
				{
					if (remoteVersionConfig.FileInfoDict.TryGetValue(savedBundle, out FileVersionInfo fileVersion))
					{
						downloadBytes += fileVersion.Size;
					}
				}
				if (this.webRequest != null)
				{
					downloadBytes += (long)(this.webRequest.Request?.downloadedBytes ?? 0);
				}
				else
				{
					downloadBytes += this.DownloadedSize;
				}
				return downloadBytes;
			}
		}
		/// <summary>
		/// Percentage computed in float and truncated; for example 25 of 200 bytes gives 12.
		/// </summary>
		public int Progress
		{
			get
			{
				if (TotalSize == 0)
				{
					return 0;
				}
				return (int)(this.DownloadBytes * 100f / this.TotalSize);
			}
		}
		/// <summary>
		/// User-facing error text set by the failing step before it throws or returns false.
		/// </summary>
		public string LastError;

		/// <summary>
		/// 开始更新，统计需要下载的文件
		/// </summary>
		public async ETTask<bool> StartAsync(bool retry)
		{
			// Nothing to download for these two outcomes, so the call just reports success.
			if (this.updateType == EUpdateType.Skip || this.updateType == EUpdateType.ClearHotfix)
			{
				LogEx.LogError(this, $"this.updateType={this.updateType}");
				return true;
			}
			// A package update never uses the bundle queue; its result is whatever UpdateApk
			// returns.
			if (this.updateType == EUpdateType.ApkUpdate)
			{
				return await this.UpdateApk(initParams.apk_url, initParams.apk_md5, initParams.version);
			}
			// On retry the queue built by the first call is kept, so DownloadAsync resumes with
			// the files still left in it.
			if (retry)
			{
				return true;
			}
			// The remote config is loaded before pruning because CleanOldFiles compares the hotfix
			// folder against it.
			await this.LoadRemoteResConfig();
			this.CleanOldFiles(this.updateType, BundleDownloaderComponent.localstreamingVersionConfig, BundleDownloaderComponent.hotfixstreamingVersionConfig);

			// Files prefixed fui_dl_ are skipped, as are files whose MD5 matches the copy listed
			// in the package's Version.txt; every other file is queued and its size added to
			// TotalSize.
			foreach (FileVersionInfo fileVersion in this.remoteVersionConfig.FileInfoDict.Values)
			{
				if (fileVersion.File.StartsWith("fui_dl_"))
				{
					continue;
				}
				string localFileMd5 = BundleHelper.GetBundleMD5(BundleDownloaderComponent.localstreamingVersionConfig, fileVersion.File);
				if (fileVersion.MD5 == localFileMd5)
				{
					continue;
				}
				// Version.txt is counted in TotalSize when it differs but is not queued inside the
				// loop; it is enqueued last below in every case, so the hotfix folder gets the new
				// version file only after all bundles are saved.
				if (fileVersion.File != BundleDownloaderComponent.VersionFile)
				{
					this.bundles.Enqueue(fileVersion.File);
				}
				this.TotalSize += fileVersion.Size;
			}
			this.bundles.Enqueue(BundleDownloaderComponent.VersionFile);

			return true;
		}

		/// <summary>
		/// 下载资源
		/// </summary>
		public async ETTask<bool> DownloadAsync()
		{
			// Returns at once when the queue is empty and no file is pending.
			if (this.bundles.Count == 0 && this.downloadingBundle == "")
			{
				return true;
			}

			try
			{
				while (this.bundles.Count != 0)
				{
					// Peek rather than Dequeue: a file leaves the queue only after it is written,
					// so a failed file stays at the head for the next call.
					this.downloadingBundle = this.bundles.Peek();
					string url = BundleDownloaderComponent.remoteStreamingAssets;
					try
					{
						using (this.webRequest = ComponentFactory.Create<UnityWebRequestAsync>(isFromPool: true))
						{
							await this.webRequest.DownloadAsync(url + this.downloadingBundle);
							byte[] data = this.webRequest.Request.downloadHandler.data;

							// GetHotfixFilePath throws for a name that resolves outside the hotfix
							// folder; that exception goes through the same catch, which sets
							// LastError and rethrows.
							string path = GetHotfixFilePath(this.downloadingBundle);
							// FileMode.Create overwrites any older copy of the file.
							using (FileStream fs = new FileStream(path, FileMode.Create))
							{
								fs.Write(data, 0, data.Length);
							}
						}
					}
					catch (Exception e)
					{
						Log.Error($"download bundle error: {this.downloadingBundle}\n{e}");
						this.LastError = StringHelper.Fmt(LangModel.Model["download_err4"], this.downloadingBundle);
						// Rethrown so the outer catch ends the loop and the method returns false
						// with LastError set.
						throw;
					}

					this.bundles.Dequeue();
					this.downloadedBundles.Add(this.downloadingBundle);
					this.downloadingBundle = "";
					// Cleared so DownloadBytes stops reading the disposed request and counts the
					// saved file through downloadedBundles instead.
					this.webRequest = null;
				}
			}
			catch (Exception e)
			{
				LogEx.LogError(this, e);
				return false;
			}

			// Once every file, ending with Version.txt, is written, the shared hotfix config is
			// reloaded from disk.
			BundleDownloaderComponent.hotfixstreamingVersionConfig = await LoadHotfixResVersionConfig();
			return true;
		}

		/// <summary>
		/// Resolves fileName against the hotfix folder, or the current directory when that path is
		/// empty, and returns the absolute path. The base gets exactly one trailing separator, so a
		/// sibling folder such as /data/hotter does not pass the ordinal prefix test for
		/// /data/hot/; a name like "../x" resolves outside and throws InvalidDataException.
		/// </summary>
		private static string GetHotfixFilePath(string fileName)
		{
			string basePath = PathHelper.AppHotfixResPath;
			string baseDir = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(Path.Combine(baseDir, fileName));
			if (!fullPath.StartsWith(baseDir, StringComparison.Ordinal))
			{
				throw new InvalidDataException($"bundle path outside hotfix folder: {fileName}");
			}
			return fullPath;
		}

		/// <summary>
		/// 更新游戏
		/// </summary>
		private async ETTask<bool> UpdateApk(string apkUrl, string apkMD5, string version)
        {
            // On iPhone, or when Define.IsOverseas is set, the method never returns: it keeps
            // showing a blocking notice, opening the package URL after each dismissal and then
            // waiting one second.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Define.IsOverseas)
            {
                LogEx.LogWarning(this, "UpdateApk  Application.OpenURL(" + apkUrl + ")");
                while (true)
                {
                    await FUIMConfirmView.CreateInstance().ShowView(new FUIMConfirmView.ConfirmData()
                    {
                        Content = LangModel.Model["download_ios"],
                        isPopup = false,
                        isShowCancel = false
                    });
                    Application.OpenURL(apkUrl);
                    await TimerComponent.inst.WaitAsync(1000);
                }
            }

            // The package is written to a .tmp file named after the target version and renamed to
            // update.apk only when complete, so an existing update.apk means an earlier download
            // already finished.
            var basePath = PathHelper.AppHotfixResPath;
            var filePath = Path.Combine(basePath, $"update_apk_{version}.apk.tmp");
            var downloadApkPath = Path.Combine(basePath, $"update.apk");
            string error = null;
            string exception = null;

            var hotfixFolder = new DirectoryInfo(PathHelper.AppHotfixResPath);
            if (!hotfixFolder.Exists)
            {
                hotfixFolder.Create();
            }

            // 获取下载文件总大小
            long totalSize = -1;
            LogEx.LogInfo(this, $"Start get apk file size...");

            // A HEAD request is repeated, with a retry prompt after each failure, until the server
            // returns a Content-Length that parses; that value becomes TotalSize.
            while (totalSize < 0)
            {
                using (UnityWebRequestAsync r = ComponentFactory.Create<UnityWebRequestAsync>(isFromPool: true))
                {
                    await r.Head(apkUrl, 10);
                    if (r.Request.result == UnityWebRequest.Result.Success && long.TryParse(r.Request.GetResponseHeader("Content-Length"), out long size))
                    {
                        //不可以用Int32，大于2G！
                        totalSize = size;
                        this.TotalSize = totalSize;
                    }
                    else
                    {
                        error = LangModel.Model["download_err5"];
                        exception = r.Request.error;
                    }
                }

                if (totalSize < 0)
                {
                    Log.Error($"[OnError] cause error. click to retry...");
                    await FUIDownloadView.ShowRetryAsync(error, exception);
                    await TimerComponent.inst.WaitAsync(100);
                }
            }

            // The user sees the size and may decline, which is the only way this method returns
            // false.
            if (!await FUIDownloadView.ShowConfirmAsync(this.TotalSize))
            {
                return false;
            }

            // Each pass either reuses update.apk or resumes the temp file, then verifies and
            // installs; a failure shows a retry prompt and starts another pass.
            while (true)
            {
                this.DownloadedSize = 0;
                LogEx.LogInfo(this, $"[OnStart] start download apk...");

                bool apkReady = false;
                bool failed = false;
                try
                {
                    if (File.Exists(downloadApkPath))
                    {
                        // 更新文件已经下载完，跳过下载
                        apkReady = true;
                    }
                    else
                    {
                        LogEx.LogInfo(this, $"apk file total size: {totalSize}");
                        LogEx.LogInfo(this, $"create or open temp apk file: {filePath}");

                        // OpenOrCreate keeps bytes from earlier passes, which is what lets a
                        // download resume from the temp file's length.
                        FileStream fileStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write);
                        try
                        {
                            LogEx.LogInfo(this, $"tmp file size: {fileStream.Length}");
                            // A temp file longer than the expected size cannot belong to this
                            // package, so it is truncated and downloaded from scratch.
                            if (fileStream.Length > totalSize)
                            {
                                // 错误的缓存文件
                                Log.Error("tmp file size too big. re-download it...");
                                fileStream.SetLength(0);
                            }

                            if (fileStream.Length < totalSize)
                            {
                                LogEx.LogInfo(this, "start download tmp file...");
                                fileStream.Seek(fileStream.Length, SeekOrigin.Begin);

                                // Downloads ranges of at most 0x02000000 bytes, requesting
                                // start_pos through end_pos - 1 and appending each range; with
                                // 50,000,000 total and nothing on disk, the first range is 0 to
                                // 33,554,431 and the second is 33,554,432 to 49,999,999.
                                while (!failed && fileStream.Length < totalSize)
                                {
                                    using (UnityWebRequestAsync r = ComponentFactory.Create<UnityWebRequestAsync>(isFromPool: true))
                                    {
                                        // 502, Connection refused OR Name or service not known 都会导致下载中断

                                        long start_pos = fileStream.Length;
                                        var end_pos = Math.Min(0x02000000 + start_pos, totalSize);
                                        var needSize = end_pos - start_pos;
                                        LogEx.LogInfo(this, $"Start Download apk from: {start_pos} to {end_pos} size: {needSize}");

                                        // 等待超时或者下载中断
                                        ETTask downloadTask = r.DownloadFragmentAsync(apkUrl, start_pos, end_pos - 1, 24 * 3600 * 1000);

                                        // The request is polled every 50 ms; DownloadedSize is
                                        // updated for progress whenever the byte count grows, and
                                        // 15 seconds of Time.time without growth counts as a
                                        // failure.
                                        var oldDownloadedByte = 0;
                                        var oldTime = Time.time;
                                        while (true)
                                        {
                                            // A faulted or canceled task marks the pass failed;
                                            // ranges already in the temp file are kept for the
                                            // next attempt.
                                            if (downloadTask.Status == AwaiterStatus.Faulted || downloadTask.Status == AwaiterStatus.Canceled)
                                            {
                                                LogEx.LogInfo(this, $"download failure. goto OnError...");
                                                error = LangModel.Model["download_err6"];
                                                exception = r.Request.error;
                                                failed = true;
                                                break;
                                            }

                                            if (r.ByteDownloaded > oldDownloadedByte)
                                            {
                                                oldDownloadedByte = (int)r.ByteDownloaded;
                                                DownloadedSize = oldDownloadedByte + start_pos;
                                                oldTime = Time.time;
                                            }
                                            else if (Time.time > oldTime + 15)
                                            {
                                                Log.Error("download no speed for a long time!!!");
                                                error = LangModel.Model["download_err9"];
                                                failed = true;
                                                break;
                                            }

                                            // Data is written only after the whole range has
                                            // arrived, so an interrupted range is fetched again in
                                            // full.
                                            if (downloadTask.IsCompleted)
                                            {
                                                LogEx.LogInfo(this, $"download complete. write to file...");
                                                await fileStream.WriteAsync(r.Request.downloadHandler.data, 0, (int)r.ByteDownloaded);
                                                break;
                                            }

                                            await TimerComponent.inst.WaitAsync(50);
                                        }
                                    }
                                }

                                if (!failed)
                                {
                                    // 下载完成
                                    LogEx.LogInfo(this, $"flush file...");
                                }
                            }
                        }
                        finally
                        {
                            // Disposing in finally releases the temp file even when a range fails,
                            // and closes it before the rename below.
                            fileStream.Dispose();
                        }

                        if (!failed)
                        {
                            LogEx.LogInfo(this, $"rename tmp file to apk: {downloadApkPath}");

                            try
                            {
                                // A failed rename gets its own message and is retried on the next
                                // pass.
                                File.Move(filePath, downloadApkPath);
                                apkReady = true;
                            }
                            catch (Exception)
                            {
                                error = LangModel.Model["download_err8"];
                                failed = true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any other exception, such as one from opening the temp file, also ends in
                    // the retry prompt.
                    Console.WriteLine(e);
                    error = LangModel.Model["download_err7"];
                    exception = e.Message;
                    failed = true;
                }

                // The MD5 is checked only when the server sent one; a mismatch deletes both files
                // and goes straight to a fresh pass without a retry prompt.
                if (apkReady)
                {
                    await TimerComponent.inst.WaitAsync(100);
                    var fileMd5 = MD5Helper.FileMD5(downloadApkPath);
                    if (!string.IsNullOrEmpty(apkMD5) &&
                        string.Compare(fileMd5, apkMD5, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        Log.Error($"local apk file don't match md5 file! apkMd5: {apkMD5} fileMd5: {fileMd5}");
                        File.Delete(downloadApkPath);
                        File.Delete(filePath);
                        continue;
                    }

                    LogEx.LogInfo(this, $"!!!!! Download Success !!!!!");

                    // This loop has no exit: after each dismissal of the notice the installer is
                    // launched again.
                    while (true)
                    {
                        LogEx.LogInfo(this, $"[OnInstall] Start apk install...");

                        DeviceComponent.Instance.InstallApk(downloadApkPath);

                        // 安装界面是通过pending intent打开的，用户操作安装界面会被记录，
                        // 所以要保证进入安装界面后不能退出自己的应用。
                        // 不然，在安装界面中点击继续安装，
                        // 系统会创建新的安装流程，在安装过程中退出更新应用的话，
                        // 会再次的restart更新应用，导致重新下载app
                        var confirm = FUIMConfirmView.CreateInstance();
                        await confirm.ShowView(new FUIMConfirmView.ConfirmData()
                        {
                            Content = LangModel.Model["install_tips1"],
                            isPopup = false,
                            isShowCancel = false
                        });

                        confirm.Dispose();
                        confirm = null;
                    }
                }

                if (failed)
                {
                    Log.Error($"[OnError] cause error. click to retry...");
                    await FUIDownloadView.ShowRetryAsync(error, exception);
                }

                await TimerComponent.inst.WaitAsync(100);
            }
        }

        #endregion

        #region 判断版本
        /// <summary>
        /// Reads the package version from the Resources text asset named version, trimmed; a
        /// missing asset sets LastError and throws, which aborts CheckUpdate.
        /// </summary>
        private string LoadAppVersion()
        {
            TextAsset versionAsset = Resources.Load<TextAsset>("version");
            if (versionAsset == null)
            {
                this.LastError = LangModel.Model["check_version1"];
                throw new Exception(LangModel.Model["check_version1"]);
            }

            string currentAppVersion = versionAsset.text.Trim();
            LogEx.LogInfo(this, $"Current App Version: {currentAppVersion}");
            return currentAppVersion;
        }

        /// <summary>
        /// Reads Version.txt from the package's streaming assets through a web request, trying 3
        /// times with 500 ms between failures; returns null when every attempt fails.
        /// </summary>
        public static async ETTask<VersionConfig> LoadApkResVersionConfig()
        {
            await Task.Yield();
            VersionConfig versionConfig = null;
            string versionPath = Path.Combine(PathHelper.AppResPath4Web, VersionFile);

            for (int retry = 0; retry < 3; ++retry)
            {
                try
                {
                    using (UnityWebRequestAsync req = ComponentFactory.Create<UnityWebRequestAsync>(isFromPool: true))
                    {
                        await req.DownloadAsync(versionPath);
                        versionConfig = JsonHelper.FromJson<VersionConfig>(req.Request.downloadHandler.text);
                    }
                    return versionConfig;

                }
                catch (Exception)
                {
                    Log.Warning($"there is no StreamAsset Version File in apk...\nversionPath={versionPath}", null, nameof(BundleDownloaderComponent));
                }

                await TimerComponent.inst.WaitAsync(500);
            }

            return versionConfig;
        }

        /// <summary>
        /// Reads Version.txt from the hotfix folder; returns null when the file is absent, which
        /// CheckUpdate turns into an empty version.
        /// </summary>
        public static async ETTask<VersionConfig> LoadHotfixResVersionConfig()
        {
            await Task.Yield();

            VersionConfig versionConfig = null;
            string versionPath = Path.Combine(PathHelper.AppHotfixResPath, VersionFile);
            Log.Info("Load Hotfix " + versionPath, null, nameof(BundleDownloaderComponent));
            if (File.Exists(versionPath))
            {
                versionConfig = JsonHelper.FromJson<VersionConfig>(FileHelper.LoadStringFormFile(versionPath));
            }
            else
            {
                Log.Warning("there is no StreamAsset Version File in hotfix folder...  versionPath=" + versionPath);
            }
            return versionConfig;
        }

        #endregion

        /// <summary>
        /// Fetches the server config with a fixed client header and copies its fields into
        /// initParams. Any exception shows a notice and retries after 200 ms with no limit; a reply
        /// without data still ends the loop and leaves initParams unchanged.
        /// </summary>
        private async ETTask LoadInitParams()
        {
			while(true)
			{
				try
				{
					using (HttpRequestAsyncComponent req = ComponentFactory.Create<HttpRequestAsyncComponent>(isFromPool: true))
					{
						req.AddRequestHeader("client", "64");
						var response = await req.Get<HttpReqInitConfigNew>(GlobalConfigComponent.Instance.CheckUpdateUrl + "client-server/config/force");
						if(response != null && response.data != null)
						{
							initParams.version = response.data.version;
							initParams.url = response.data.url;
							initParams.force_update_ver = response.data.force_update_ver;
							initParams.apk_url = response.data.apk_url;
							initParams.apk_md5 = response.data.apk_md5;
						}
						LogEx.LogWarning(this, "New Version: " + initParams.version);
					}

					break;
				}
				catch (Exception e)
				{
					LogEx.LogError(this, e);
					await FUIMConfirmView.CreateInstance().ShowView(new FUIMConfirmView.ConfirmData()
					{
						Content = LangModel.Model["download_err2"],
						isPopup = false,
						isShowCancel = false
					});
					await TimerComponent.inst.WaitAsync(200);
					// 连不上服务器,尝试重连
					continue;
				}
			}
		}

		/// <summary>
		/// Downloads and parses the remote Version.txt into remoteVersionConfig; on failure it sets
		/// LastError and throws with the URL in the message and the original exception as the inner
		/// one.
		/// </summary>
		private async ETTask LoadRemoteResConfig()
		{
			string url = "";
			try
			{
				url = BundleDownloaderComponent.remoteStreamingAssets + BundleDownloaderComponent.VersionFile;
				using (UnityWebRequestAsync www = ComponentFactory.Create<UnityWebRequestAsync>(isFromPool: true))
				{
					await www.DownloadAsync(url);

					remoteVersionConfig = JsonHelper.FromJson<VersionConfig>(www.Request.downloadHandler.text);
				}
			}
			catch (Exception e)
			{
				this.LastError = LangModel.Model["download_err3"];
				throw new Exception($"url: {url}", e);
			}
		}

		/// <summary>
		/// 清除老资源
		/// </summary>
		private void CleanOldFiles(EUpdateType updateType, VersionConfig localstreamingVersionConfig, VersionConfig hotfixstreamingVersionConfig)
		{
			// Prunes the hotfix folder according to updateType. A missing folder is only created,
			// with nothing else done, and fui_dl_ files are always kept.
			DirectoryInfo hotfixFolder = new DirectoryInfo(PathHelper.AppHotfixResPath);
			if (!hotfixFolder.Exists)
			{
				hotfixFolder.Create();
				return;
			}
			FileInfo[] fileInfos = hotfixFolder.GetFiles();
			foreach (FileInfo fileInfo in fileInfos)
			{
				if (fileInfo.Name.StartsWith("fui_dl_"))
				{
					continue;
				}

				// 当检测到Hotfix的资源与新下载的资源里的文件content相同时，也删除
				if(updateType == EUpdateType.ClearAndUpdateHotfix)
				{
					// Under ClearAndUpdateHotfix a file is deleted when the package copy has the
					// same MD5 as the remote one, since the package already holds that content;
					// other files fall through to the checks below.
					if (localstreamingVersionConfig != null && this.remoteVersionConfig != null &&
						localstreamingVersionConfig.FileInfoDict.TryGetValue(fileInfo.Name, out var localFileMd5) &&
						remoteVersionConfig.FileInfoDict.TryGetValue(fileInfo.Name, out var remoteFileMd5) &&
						localFileMd5.MD5 == remoteFileMd5.MD5)
					{
						fileInfo.Delete();
						LogEx.LogInfo(this, "Remove Hotfix file: " + fileInfo.Name);
						continue;
					}
				}
				else
				{
					// Under ClearHotfix every file except fui_dl_ ones is deleted, Version.txt
					// included, without consulting the remote config, which is why CheckUpdate can
					// call this before any remote config is loaded.
					if(updateType == EUpdateType.ClearHotfix)
					{
						fileInfo.Delete();
						LogEx.LogInfo(this, "Force Remove Hotfix file: " + fileInfo.Name);
						continue;
					}
				}

				// For the other types the local Version.txt is kept, as are files the remote
				// config lists and .meta files whose base name it lists; everything else is
				// deleted.
				if (fileInfo.Name == BundleDownloaderComponent.VersionFile)
				{
					continue;
				}

				// 对比当前hotflie与服务器上的文件，如果不存在，删除
				if (this.remoteVersionConfig.FileInfoDict.ContainsKey(fileInfo.Name))
				{
					continue;
				}

				// Substring drops the five characters of ".meta", so "ui.bundle.meta" is checked
				// as "ui.bundle".
				if (fileInfo.Extension == ".meta" && this.remoteVersionConfig.FileInfoDict.ContainsKey(fileInfo.Name.Substring(0, fileInfo.Name.Length - 5)))
				{
					continue;
				}

				fileInfo.Delete();
				Debug.Log("remove old file: " + fileInfo.FullName);
			}
		}

		/// <summary>
		/// Classifies the update from the package version, the package and hotfix resource versions
		/// and the server's target version. A package version below force_update_ver always gives
		/// ApkUpdate.
		/// </summary>
		private EUpdateType CheckVersionNeedUpdate(string ApkVersion, string ApkResVersion, string HotfixResVersion)
		{
            string RemoteVersion = initParams.version;
			if (VersionCompare(ApkVersion, initParams.force_update_ver) < 0)
			{
                LogEx.LogInfo(this, $"ApkVersion={ApkVersion}  force_update_ver={initParams.force_update_ver}");
                LogEx.LogInfo(this, $"start apk download and install...");
				return EUpdateType.ApkUpdate;
			}

			// With no resource version in the package, the hotfix folder alone decides: at or
			// above the remote version it skips, otherwise the folder is cleared and refilled.
			if (string.IsNullOrEmpty(ApkResVersion))
			{
				if (VersionCompare(HotfixResVersion, RemoteVersion) >= 0)
					return EUpdateType.Skip;
				else
					return EUpdateType.ClearAndUpdateHotfix;
			}
			
			// With no hotfix version, a package already at the remote version only needs stale
			// hotfix files removed; package 1.0.5 against remote 1.0.5 gives ClearHotfix, while
			// 1.0.2 gives ClearAndUpdateHotfix.
			if (string.IsNullOrEmpty(HotfixResVersion))
			{
				if (VersionCompare(ApkResVersion, RemoteVersion) >= 0)
					return EUpdateType.ClearHotfix;
				else
					return EUpdateType.ClearAndUpdateHotfix;
			}
			
			// When both versions are present, a hotfix version equal to the remote one skips.
			int hotfixVsRemote = VersionCompare(HotfixResVersion, RemoteVersion);
			if (hotfixVsRemote == 0)
			{
				// Version相同, 不更新Hotfix
				return EUpdateType.Skip;
			}
			else if (hotfixVsRemote < 0)
			{
				// Hotfix behind remote: if the package resources already match the remote version
				// the hotfix folder is just cleared, otherwise it is cleared and refilled; hotfix
				// 1.0.3, remote 1.0.5 and package 1.0.5 give ClearHotfix.
				int apkVsRemote = VersionCompare(ApkResVersion, RemoteVersion);
				if (apkVsRemote != 0)
				{
					// Hotfix资源需要更新
					return EUpdateType.ClearAndUpdateHotfix;
				}
				else 
				{
					return EUpdateType.ClearHotfix;
				}
			}
			else
			{
				// A hotfix version above the remote one is logged as an error and left alone.
				Log.Error("居然出现了Hotfix版本比RemoteRes版本还要大？什么情况！！！HotfixResVersion: " + HotfixResVersion + ", RemoteResVersion: " + RemoteVersion);
				return EUpdateType.Skip;
			}
		}
	}
}
