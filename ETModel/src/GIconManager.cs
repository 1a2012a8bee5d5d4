/*
 * Queues icon requests from GLoaderHelper and loads each one in turn through a single coroutine,
 * from a web download, an asset bundle or a local file. Each result goes into a shared dynamic
 * atlas keyed by the loader's url. Each successful delivery raises the atlas texture's refCount,
 * and loaders lower it again when they release it. A watcher coroutine wakes at a fixed interval
 * and, once the atlas passes its texture or image limits, removes and disposes every entry whose
 * refCount is zero or below. Awake must run first, since it sets Inst, creates the atlas and
 * registers GLoaderHelper as FairyGUI's loader type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicAtlas;
using FairyGUI;
using ImageHelper;
using UnityEngine;

namespace ETModel
{
	public partial class GIconManager: Component
	{
		/// <summary>
		/// Set in Awake; GLoaderHelper reaches the manager through it, so it holds the most
		/// recently awoken instance.
		/// </summary>
		public static GIconManager Inst { get; private set; }
		
		/// <summary>
		/// Wait passed to the timer between idle sweeps, used both before the first sweep and after
		/// each one.
		/// </summary>
		private const int POOL_CHECK_TIME = 15000;
		
		/// <summary>
		/// A sweep runs once the atlas holds more images than this, or when the render texture
		/// limit below is reached.
		/// </summary>
		private const int MAX_POOL_SIZE = 256;

		private const int DynamicAtlasTextureCount = 2;
		
		public DynamicAtlas.DynamicAtlas dynamicAtlas { get; private set; }
		
		private static readonly string DEFAULT_SAVE_PATH = GDownloadComponent.DEFAULT_IMG_SAVE_PATH;

		/// <summary>
		/// Pending requests in arrival order; Run takes from the front, so icons load first in,
		/// first out, and requests for the same url each keep their own callback.
		/// </summary>
		private readonly List<LoadItem> _items = new List<LoadItem>();

		private readonly Dictionary<NTexture, string> _textureAssetBundleDict = new Dictionary<NTexture, string>();

		/// <summary>
		/// True while a Run loop is draining the queue, so LoadIcon starts no second loop; requests
		/// added during an await are picked up by the loop already running.
		/// </summary>
		private bool _started;

		/// <summary>
		/// Set by Destroy; the watcher loop ends at its next wake without sweeping again.
		/// </summary>
		private bool _destroyFlag;

		/// <summary>
		/// Wait before an asset bundle that supplied a texture is unloaded in async mode.
		/// </summary>
		private const int DestroyTextureDelay = 500;
		

		/// <summary>
		/// The request being processed right now, or default between requests; IsWaitLoading checks
		/// it too.
		/// </summary>
		private LoadItem _loadingItem;

		private const string HTTP_PREFIX = "http://";
		private const string HTTPS_PREFIX = "https://";
		private const string FILE_PREFIX = "file://";
		/// <summary>
		/// Sources whose unescaped path ends with this are treated as asset bundles.
		/// </summary>
		private const string AB_POSTFIX = "unity3d";

		public void Awake()
		{
			Inst = this;
			this._loadingItem = default;
				
			StartFreeIdleIconsWatcher().Coroutine();
			// Every loader FairyGUI creates becomes a GLoaderHelper, which sends external images
			// through LoadIcon.
			UIObjectFactory.SetLoaderExtension(() => new GLoaderHelper());
			
			dynamicAtlas = new DynamicAtlas.DynamicAtlas(AtlasGroup.Size_4096);
			
			SROptions.__init_DynamicAtlas();
		}

		public void Destroy()
		{
			// Runs a last sweep before the flag stops the watcher.
			FreeIdleIcons();
			this._destroyFlag = true;
		}

		/// <summary>
		/// url is the atlas key and the value handed back to callbacks; realUrl is where the image
		/// is fetched from.
		/// </summary>
		public void LoadIcon(string url, string realUrl, LoadCompleteCallback onSuccess, LoadErrorCallback onFail)
		{
			var item = new LoadItem(){url = url, realUrl=realUrl, onSuccess = onSuccess, onFail = onFail};
			this._items.Add(item);
				
			if (!this._started)
			{
				this.Run().Coroutine();
			}
		}
		

		public bool IsWaitLoading(string url)
		{
			foreach (var item in this._items)
			{
				if (item.url == url)
				{
					return true;
				}
			}

			return this._loadingItem.url == url;
		}
		
		private async ETVoid Run()
		{
			this._started = true;
			this._loadingItem = default;
			
			while (true)
			{
				try
				{
					if (this._items.Count > 0)
					{
						this._loadingItem = this._items[0];
						this._items.RemoveAt(0);
					}
					else
					{
						break;
					}
					

					// An icon already in the atlas is reused without loading, and its original
					// texture is passed as null.
					var cachedTexture = this.dynamicAtlas.getTextureOnFairyGUI(this._loadingItem.url);

					if (cachedTexture != null)
					{
						++cachedTexture.refCount;
						this._loadingItem.onSuccess?.Invoke(cachedTexture, null, this._loadingItem.url);
					}
					else
					{
						// Prefix and suffix checks use the unescaped path, while the download
						// below is given the stored realUrl as is.
						var realUrl = StringHelper.UnEscapeURL(this._loadingItem.realUrl);
						var oldUrl = this._loadingItem.url;

						Texture2D tex = null;
						if (realUrl.StartsWith(HTTP_PREFIX) || realUrl.StartsWith(HTTPS_PREFIX))
						{
							tex = await DownloadWithUrl(this._loadingItem.realUrl);

							if (tex == null)
							{
								throw new Exception($"Load Icon Failure. Asset Bundle: {realUrl} Not Found!");
							}
							// The downloaded Texture2D is scheduled for destruction a quarter
							// second later, though the callback still receives it now.
							UnityEngine.Object.Destroy(tex, 0.25f);
						}
						else if (realUrl.EndsWith(AB_POSTFIX))
						{
							if (Define.IsAsync)
							{
								await ResourcesComponent.inst.LoadOneBundleAsync(realUrl);
							}
							else
							{
								ResourcesComponent.inst.LoadOneBundle(realUrl);
							}

							// The asset name looked up inside the bundle is the loader's url.
							tex = ResourcesComponent.inst.GetAsset(realUrl, oldUrl) as Texture2D;

							if (tex == null)
							{
								LogEx.LogError(this, $"222 texture2D == null  realUrl={realUrl}");
							}
							// 异步才需要删除
							else if (Define.IsAsync)
							{
								this.DestroyTexture(tex, realUrl).Coroutine();
							}
						}
						else
						{
							if (realUrl.StartsWith(FILE_PREFIX))
							{
								realUrl = realUrl.Substring(FILE_PREFIX.Length);
							}
							
							if (string.IsNullOrEmpty(realUrl))
							{
								throw new ArgumentException("realUrl invalid.");
							}
							
							// A missing file only logs an error, so this blank 10 by 10 texture
							// still goes into the atlas and success is reported.
							tex = new Texture2D(10, 10);
							
							if (System.IO.File.Exists(realUrl))
							{
								tex.LoadImage(System.IO.File.ReadAllBytes(realUrl));
							}
							else
							{
								Debug.LogError("can not find file realUrl=" + realUrl);
							}
						}

						// Stored under the loader url; destroyMethod None leaves disposal to
						// FreeIdleIcons, and refCount is raised for this requester.
						var texture = this.dynamicAtlas.addTextureOnFairyGUI(oldUrl, tex);
						texture.destroyMethod = DestroyMethod.None;
						texture.refCount++;
						this._loadingItem.onSuccess?.Invoke(texture, tex, oldUrl);
					}
				}
				catch (Exception e)
				{
					// Any failure in a request is caught here so the loop moves on to the next
					// item.
					LogEx.LogError(this, e, "this._loadingItem.realUrl=" + this._loadingItem.realUrl);

					// A throwing onFail is caught as well, so callbacks cannot end the loop.
					try
					{
						this._loadingItem.onFail?.Invoke(e.Message);
					}
					catch (Exception e2)
					{
						LogEx.LogError(this, e2, "够了! 你们别再抛异常了...");
					}
				}

				// Cleared so IsWaitLoading stops reporting this url.
				this._loadingItem = default;
			}
			
			// Reached only when the queue is empty; the next LoadIcon starts a fresh loop.
			this._started = false;
		}

		/// <summary>
		/// Returns null when the download yields no bytes, which Run turns into a failure.
		/// </summary>
		private static async ETTask<Texture2D> DownloadWithUrl(string url)
		{
			Debug.LogWarning("DownloadWithUrl=" + url);
			
			byte[] bytes = await Game.Scene.GetComponent<GDownloadComponent>().LoadAsync(url, DEFAULT_SAVE_PATH, DownloadPriority.eNormal);
			
			if (bytes != null)
			{
				var resultTexture = new Texture2D(10, 10);
				resultTexture.LoadImage(bytes);
				
				return resultTexture;
			}
			else
			{
				Log.Error($"download icon fail, url=" + url);
			}
			
			return null;
		}

		private async ETVoid StartFreeIdleIconsWatcher()
		{
			await Game.Scene.GetComponent<TimerComponent>().WaitAsync(POOL_CHECK_TIME);
			while (!this._destroyFlag)
			{
				FreeIdleIcons();
				await Game.Scene.GetComponent<TimerComponent>().WaitAsync(POOL_CHECK_TIME);
			}
		}

		private async ETVoid DestroyTexture(Texture2D texture2D, string url)
		{
			await Game.Scene.GetComponent<TimerComponent>().WaitAsync(DestroyTextureDelay);
			ResourcesComponent.inst.UnloadBundle(url);
		}

		/// <summary>
		/// Sweeps only when the atlas uses at least two render textures or holds more than 256
		/// images; then every entry with refCount zero or below is removed and disposed. The
		/// ToArray snapshot keeps removal from happening while the atlas is being enumerated.
		/// </summary>
		public void FreeIdleIcons()
		{
			if (dynamicAtlas.renderTextureCount >= DynamicAtlasTextureCount
			    || dynamicAtlas.imageCount > MAX_POOL_SIZE)
			{
				var idleTextures = dynamicAtlas.imageEnumerable
					.Where(x => x.Value.nTexture.refCount <= 0)
					.Select(x => (x.Key, x.Value.nTexture))
					.ToArray();

				foreach (var (requestURL, nTexture) in idleTextures)
				{
                    dynamicAtlas.removeTexture(requestURL);
                    nTexture.Dispose();
                }
			}
		}
	}
}
