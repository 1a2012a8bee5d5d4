/*
 * Shows the full-screen loading screen while the scene's bundle downloader works. Awake creates
 * the screen, looks up the downloader and starts a background read of the package and resource
 * versions. Every frame, Update copies the downloader's byte counts onto the screen. DownloadAsync
 * runs the downloader's start step and then its download, so this component must be awake before
 * DownloadAsync is called.
 */
using FairyGUI;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
namespace ETModel
{
	[ObjectSystem]
	public class FUIDownloaderUpdateSystem : UpdateSystem<FUIDownloaderComponent>
	{
		public override void Update(FUIDownloaderComponent self)
		{
			self.Update();
		}
	}

	[ObjectSystem]
	public class FUIDownloaderAwakeSystem : AwakeSystem<FUIDownloaderComponent>
	{
		public override void Awake(FUIDownloaderComponent self)
		{
			self.Awake();
		}
	}
	public class FUIDownloaderComponent : Entity
	{
		private FUILoading fuiLoading;
		private BundleDownloaderComponent bundleDownloader;
		public string LastError => bundleDownloader.LastError;
		public void Awake()
		{
			this.fuiLoading = FUILoading.CreateInstance();
			GRoot.inst.AddChild(fuiLoading);
			this.fuiLoading.MakeFullScreen();
			this.fuiLoading.ui_bgCom.ui_bg.MakeFullScreen(true);

			// The downloader must already be on the scene, because Update and LastError use it
			// without a null check.
			this.bundleDownloader = Game.Scene.GetComponent<BundleDownloaderComponent>();
			// This runs without being awaited, so the version label fills in whenever the request
			// ends.
			UpdateVersion().Coroutine();
		}

		public void Update()
		{
			long totalSize = bundleDownloader.TotalSize;
			// Until a total size is known, the size label stays hidden and the bar is left as it
			// is.
			if (totalSize <= 0)
			{
				this.fuiLoading.ui_downloadSize.visible = false;
				return;
			}
			long downloadedBytes = bundleDownloader.DownloadBytes;
			// For example, 5,242,880 of 20,971,520 bytes gives 25, which the bar takes as a 0-100
			// value.
			float progress = downloadedBytes * 100f / this.bundleDownloader.TotalSize;
			
			this.fuiLoading.ui_downloadSize.visible = true;
			var cur = FileHelper.TranslateFileSize(downloadedBytes);
			var total = FileHelper.TranslateFileSize(totalSize);
			// With a web request active, the label shows sizes and the downloading text. Otherwise
			// the label shows a percentage and the "model_downloading_apk" text formatted with the
			// sizes.
			if (this.bundleDownloader.webRequest!=null)
			{
				this.fuiLoading.ui_downloadSize.text = cur + "/" + total;
				this.fuiLoading.ui_loadingText.text = LangModel.Model["model_downloading"];
				this.fuiLoading.ui_loadingBar.value = progress;
			} else
			{ 
				// The percentage is rounded to two places, so 1/3 shows as 33.33%.
				this.fuiLoading.ui_downloadSize.text = $"{Math.Round(progress, 2)}%";
				this.fuiLoading.ui_loadingText.text = StringHelper.Fmt(LangModel.Model["model_downloading_apk"], cur, total);
				this.fuiLoading.ui_loadingBar.value = progress;
			}
		}

		async ETVoid UpdateVersion()
		{
			// 获取本地包版本
			string apkVer = "<unknown>";
			// The package version comes from the bundled "version" text asset, trimmed.
			TextAsset versionText = Resources.Load<TextAsset>("version");
			if (versionText != null)
			{
				apkVer = versionText.text.Trim();
			}
			string resVer = "<unknown>";
			try
			{
				using (UnityWebRequestAsync webRequestAsync = ComponentFactory.Create<UnityWebRequestAsync>())
				{
					// 下载最新版本资源
					string url = Path.Combine(PathHelper.AppResPath4Web, "Version.txt");
					await webRequestAsync.DownloadAsync(url);
					// The component may have been disposed while awaiting, and the screen would
					// then be gone.
					if (this.IsDisposed)
					{
						return;
					}
					resVer = JsonHelper.FromJson<VersionConfig>(webRequestAsync.Request.downloadHandler.text).Version;
				}
			}
			catch (Exception)
			{
				//ignore, still can play
			}
			if (this.IsDisposed)
			{
				return;
			}
			// This fills the ApkVer and ResVer variables of the version label's text template.
			this.fuiLoading.ui_labVersion.SetVar("ApkVer", apkVer).SetVar("ResVer", resVer).FlushVars();
		}


		public override void Dispose()
		{
			// A second Dispose returns early, so the screen is disposed only once.
			if (this.IsDisposed)
			{
				return;
			}

			base.Dispose();

			this.fuiLoading.Dispose();
			this.fuiLoading = null;
		}

		/// <summary>
		/// 获取资源版本 Version.txt
		/// 下载版本文件
		/// 如果成功下载,对比本地已有版本文件,筛选要下载的资源
		/// 下载资源文件
		/// </summary>
		/// <param name="retry">连接失败后是否重试</param>
		/// <returns></returns>
		public async ETTask<bool> DownloadAsync(bool retry)
		{
			// A failed start returns false without attempting the download.
			if (!await this.bundleDownloader.StartAsync(retry))
			{
				return false;
			}

			return await this.bundleDownloader.DownloadAsync();
		}
	}
}
