/*
 * Downloads optional "DL_" interface bundles in the background and tracks which cached ones are
 * stale. Awake installs two static delegates, UIPackage.AddDownload and
 * GLoader3DHelper.IsDownload. It then loads a version config and records each "fui_dl_" file that
 * is missing locally or whose stored MD5 differs. An endless loop then drains the shared queue
 * once per second. For each entry it downloads the bundle, writes a ".txt" MD5 sidecar beside it
 * and invokes the entry's callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using FairyGUI;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Response payload with snake_case field names; HttpReqInitConfigNew carries it in data next
	/// to a code and message.
	/// </summary>
	public class HttpReqInitConfig
	{
		public string version;
		public string url;
		public string force_update_ver;
		public string apk_url;
		public string apk_md5;
	}

	/// <summary>
	/// Flat response shape that holds the code and error text beside the same five fields in
	/// camelCase.
	/// </summary>
	public class HttpReqInitConfigOld
	{
		public int code; //对应错误码
		public string errorMessage; //对应异常信息
		public string version; //用于热更的版本号
		public string url; //资源服务器热更目录URL
		public string forceUpdateVer; //用于判断强更的版本号
		public string apkUrl; //新包的下载地址
		public string apkMD5; //新包的文件md5
	}

	public class HttpReqInitConfigNew
	{
		public int code;
		public string message;
		public HttpReqInitConfig data = new HttpReqInitConfig();
		public int versionNum = 0;
	}


	/// <summary>
	/// ET calls this when the component is created; it forwards to the instance Awake.
	/// </summary>
	public class SilentDownloaderComponentAwakeSystem : AwakeSystem<SilentDownloaderComponent>
	{
		public override void Awake(SilentDownloaderComponent self)
		{
			self.Awake();
		}
	}

	public class SilentDownloaderComponent : Component
	{
		public static string SkeletonData = "skeletondata";
		/// <summary>
		/// Each entry pairs a bundle file name, used under both the local hotfix path and the
		/// remote root, with its completion callback; Add keeps the names unique.
		/// </summary>
		private Queue<KeyValuePair<string, System.Action>> bundles;
		/// <summary>
		/// Stale or missing "fui_dl_" files, filled by StartAsync and searched by IsDownload.
		/// </summary>
		private List<string> fileList;

		/// <summary>
		/// Returns true when the bundle was handed to Add, and false for packages not starting with
		/// "DL_" or bundles already on disk.
		/// </summary>
		private bool AddDownloads(string packageName, string fileName, System.Action onComplete)
		{
			if (!packageName.StartsWith("DL_", StringComparison.InvariantCultureIgnoreCase))
				return false;
			// GetFileName drops directory parts only, so any extension stays.
			var fileNameWithoutExt = Path.GetFileName(fileName);
			var bundleName = EUIPackageComponent.MakeSourceAssetBundle(packageName, fileNameWithoutExt);
			//fui的spine去掉了ui_packageName结尾，但是bundle还是按照没去的格式打出来的，要改为一致的才能找到
			if (packageName.EndsWith("Spine", StringComparison.InvariantCultureIgnoreCase))
			{
				// Spine packages get "_skeletondata" appended, giving
				// "<bundle>_skeletondata.unity3d".
				bundleName = bundleName + "_" + SkeletonData;
			}
			bundleName += ".unity3d";
			// Lowercasing happens after the extension is added, so the existence check and the
			// queued name match exactly.
			bundleName = bundleName.ToLower();
			if (File.Exists(Path.Combine(PathHelper.AppHotfixResPath, bundleName)))
				return false;
			Add(bundleName, onComplete);
			return true;
		}

		/// <summary>
		/// Case-insensitive substring match, so "hero" matches "fui_dl_hero.unity3d"; an empty list
		/// gives false.
		/// </summary>
		private bool IsDownload(string fileName)
		{
			foreach (var file in fileList)
			{
				if (file.IndexOf(fileName, StringComparison.OrdinalIgnoreCase) != -1)
					return true;
			}

			return false;
		}

		/// <summary>
		/// The delegates are set before the await, so requests made while the config loads are
		/// still queued.
		/// </summary>
		public async void Awake()
		{
			bundles = new Queue<KeyValuePair<string, System.Action>>();
			fileList = new List<string>();
			UIPackage.AddDownload = AddDownloads;
			GLoader3DHelper.IsDownload = IsDownload;
			if (!await StartAsync())
				return;
			DownloadAsync().Coroutine();
		}

		/// <summary>
		/// Clears the static delegates so callers stop reaching this component after disposal.
		/// </summary>
		public override void Dispose()
		{
			UIPackage.AddDownload = null;
			GLoader3DHelper.IsDownload = null;
			base.Dispose();
		}

		/// <summary>
		/// Linear scan; a name already queued keeps its first callback.
		/// </summary>
		private void Add(string url, System.Action onComplete)
		{
			foreach (var item in bundles)
			{
				if (item.Key == url)
					return;
			}

			bundles.Enqueue(new KeyValuePair<string, System.Action>(url, onComplete));
		}

		/// <summary>
		/// Fallback order: cached hotfix config, local streaming config, then the two loaders.
		/// </summary>
		private async ETTask<bool> StartAsync()
		{
			//已经下载好缓存了Version.txt，直接读取
			var versionConfig = BundleDownloaderComponent.hotfixstreamingVersionConfig
				?? BundleDownloaderComponent.localstreamingVersionConfig
				?? await BundleDownloaderComponent.LoadHotfixResVersionConfig()
				?? await BundleDownloaderComponent.LoadApkResVersionConfig();

			if (versionConfig == null)
			{
				Log.Error("Load version config file error.");
				return false;
			}

			foreach (var fileInfo in versionConfig.FileInfoDict)
			{
				if (!fileInfo.Value.File.StartsWith("fui_dl_"))
					continue;
				var fileLocalPath = Path.Combine(PathHelper.AppHotfixResPath, fileInfo.Value.File);
				if (File.Exists(fileLocalPath))
				{
					//校验Md5是否同服务器一致
					var localMd5 = FileHelper.LoadStringFormFile(fileLocalPath + ".txt");
					// The sidecar holds the MD5 written by DownloadAsync; on a mismatch both files
					// are deleted so the bundle is fetched again.
					if (fileInfo.Value.MD5 == localMd5)
						continue;
					File.Delete(fileLocalPath);
					File.Delete(fileLocalPath + ".txt");
				}

				fileList.Add(fileInfo.Value.File);
			}

			return true;
		}

		private async ETTask DownloadAsync()
		{
			var remoteStreamingAssets = BundleDownloaderComponent.remoteStreamingAssets;
			while (true)
			{
				while (bundles.Count > 0)
				{
					// Peek rather than Dequeue keeps the in-flight entry visible to Add's
					// duplicate check during the await.
					var item = bundles.Peek();
					try
					{
						var fileLocalPath = Path.Combine(PathHelper.AppHotfixResPath, item.Key);
						// An existing file skips the download but still fires the callback.
						if (!File.Exists(fileLocalPath))
						{
							using (var wr = ComponentFactory.Create<UnityWebRequestAsync>())
							{
								await wr.DownloadAsync(remoteStreamingAssets + item.Key);
								var bytes = wr.Request.downloadHandler.data;
								using (var fs = new FileStream(fileLocalPath, FileMode.Create))
								{
									fs.Write(bytes, 0, bytes.Length);
								}

								var md5 = MD5Helper.BytesMD5(bytes);
								FileHelper.SaveStringToFile(fileLocalPath + ".txt", md5);
							}
						}

						item.Value?.Invoke();
					}
					catch (Exception e)
					{
						// On failure the entry is still dequeued in finally, and its callback is
						// not called.
						Log.Error($"Silent download bundle error: {remoteStreamingAssets + item.Key}\n{e}");
					}
					finally
					{
						bundles.Dequeue();
					}
				}

				// Polls for new entries once a second.
				await Task.Delay(1000);
			}
		}
	}
}
