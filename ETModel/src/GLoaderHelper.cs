/*
 * Extends FairyGUI's GLoader so that non-package images go through GIconManager. TranslateUrl maps
 * the loader url to a real source using a table read once from a text asset in an asset bundle,
 * and it prefers an entry for the current language. LoadExternal either decodes bytes already on
 * the loader or queues the url with GIconManager. Results come back through OnLoadSuccess and
 * OnLoadFail, and FreeExternal disposes a texture decoded from bytes but only lowers the shared
 * texture's refCount, leaving disposal to GIconManager's sweep.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using UnityEngine.U2D;

namespace ETModel
{
	/// <summary>
	/// 自定义loader.
	/// 图片缓存.
	/// </summary>
	public class GLoaderHelper: GLoader
	{
		// 需要从bundle里加载的图片路径与bundle名字的对应.
		private static readonly Dictionary<string, TextureInfo> dictTextureInfo = new Dictionary<string, TextureInfo>();
		public const string TextureInfoAssetBundleName = "textureinfo.unity3d";
		public const string TextureInfoFileDir = "Assets/Res/TextureInfo.txt";

		public const string IconBasePath = "Assets/Res/Icon";

		/// <summary>
		/// Source chosen by the last TranslateUrl call; LoadExternal hands it to GIconManager.
		/// </summary>
		private string realUrl;

		/// <summary>
		/// Runs instead of the default failure display when an external image cannot be loaded.
		/// </summary>
		public Action OnLoadExtenerFailHandler;
		
		/// <summary>
		/// 初始化配置文件.
		/// 为方便游戏内配置,图片路径做了一层映射.
		/// 所有需要用映射配置的图片路径都要写在TextureInfo.txt里.
		/// </summary>
		private static bool initFlag = false;
		
		/// <summary>
		/// Called with the original texture before the loader shows it; errors it throws are
		/// logged, not rethrown.
		/// </summary>
		public System.Action<GLoader, Texture> onLoadSuccessCB;

		private const string HTTP_PREFIX = "http://";
		private const string HTTPS_PREFIX = "https://";

		/// <summary>
		/// Empty and http or https urls pass through unchanged. Otherwise, with a non-default
		/// language whose key is en, icon/a.png is looked up first as en/icon/a.png, then as
		/// icon/a.png, and finally left to the base translation.
		/// </summary>
		protected override string TranslateUrl(string sUrl)
		{
			if (string.IsNullOrEmpty(sUrl))
			{
				return realUrl = sUrl;
			}

			if (sUrl.StartsWith(HTTP_PREFIX)
			    || sUrl.StartsWith(HTTPS_PREFIX))
			{
				return realUrl = sUrl;
			}

			initTextureInfo();

			var langPrefix = GameLanguageComponet.Instance.CurLanguageKey + "/";

			if (GameLanguageComponet.Instance.CurLanguage != EGameLanguage.def
			    && !sUrl.StartsWith(langPrefix)
			    && !sUrl.StartsWith("ui://"))
			{
				var langUrl = langPrefix + sUrl;
				if (dictTextureInfo.TryGetValue(langUrl, out var langTextureInfo))
				{
					return realUrl = langTextureInfo.abNameOrUrl;
				}
			}

			// 获取中间对象的ABkey
			if (dictTextureInfo.TryGetValue(sUrl, out var textureInfo))
			{
				return realUrl = textureInfo.abNameOrUrl;
			}
			
			return realUrl = base.TranslateUrl(sUrl);
		}

		protected override void LoadExternal()
		{
			// Bytes already on the loader are decoded here and never enter the shared atlas.
			if (base.bytes != null && base.bytes.Length > 0)
			{
				var texture2d = new Texture2D(1, 1);
				texture2d.LoadImage(base.bytes);
				
				var nTexture = new NTexture(texture2d);
				this.OnLoadSuccess(nTexture, texture2d, this.url);
			}
			else
			{
				// url keys the atlas entry; realUrl is the source that TranslateUrl chose.
				GIconManager.Inst.LoadIcon(this.url, this.realUrl, this.OnLoadSuccess, this.OnLoadFail);
			}
		}

		protected override void FreeExternal(NTexture tex)
		{
			// A texture decoded from the loader's bytes is outside the atlas and is disposed here.
			if (tex.destroyMethod != DestroyMethod.None)
			{
				tex.Dispose();
				return;
			}

			// The texture stays in the atlas; GIconManager disposes it once its refCount is zero
			// or below at a sweep.
			tex.refCount -= 1;

			if (tex.refCount < 0)
			{
				Log.Info($"FreeExternal  {this.id}  tex.refCount={tex.refCount}");
			}
		}
		
		private void OnLoadSuccess(NTexture tex, Texture original, string url)
		{
			// Loads finish later, so a loader reassigned to another url in the meantime ignores
			// the stale result and gives back the count GIconManager raised for it.
			if (!string.Equals(url, this.url))
			{
				tex.refCount -= 1;
				Log.Warning("loader url dont match, returned......");
				return;
			}

			if (base.bytes == null || base.bytes.Length <= 0)
			{
				if (string.IsNullOrEmpty(this.url))
				{
					return;
				}
			}
			
			// 图片从中间对象拉取加载时，需要设置图片宽高.
			try
			{
				this.onLoadSuccessCB?.Invoke(this, original);
			}
			catch (Exception e)
			{
				Log.Error(e);
			}

			// Errors from the base display step are logged and then rethrown to the caller.
			try
			{
				base.onExternalLoadSuccess(tex);
			}
			catch (Exception e)
			{
				Log.Error(e);
				throw;
			}
		}

		private void OnLoadFail(string error)
		{
			if (this.OnLoadExtenerFailHandler == null)
			{
				base.onExternalLoadFailed();
			}
			else
			{
				this.OnLoadExtenerFailHandler();
			}
		}

		/// <summary>
		/// initFlag is set before parsing, so a failure here is not retried on a later call.
		/// </summary>
		static void initTextureInfo()
		{
			//初始化ET自定义配置文件
			if (initFlag) return;
			initFlag = true;

			if (Define.IsEditorMode)
			{
				throw new Exception("Editor Mode Not Support!");
			}
			
			ResourcesComponent.inst.LoadBundle(TextureInfoAssetBundleName);
			TextAsset tex = ResourcesComponent.inst.GetAsset(TextureInfoAssetBundleName, "TextureInfo") as TextAsset;

			// Each non-empty line is key,bundle,dir, and an empty dir is stored as null; a
			// repeated key keeps its last line.
			string[] lines = tex.text.Split('\n');

			foreach (var item in lines)
			{
				if (item == "") continue;
				
				var infos = item.Split(',');
				var key = infos[0];
				var ab = infos[1];
				var dir = infos[2] == "" ? null : infos[2];

				dictTextureInfo[key] = new TextureInfo
				{
					name = key,
					abNameOrUrl = ab,
					dir = dir,
				};
			}

			if (!Define.IsEditorMode)
			{
				ResourcesComponent.inst.UnloadBundle(TextureInfoAssetBundleName);
			}
		}
	}
}
