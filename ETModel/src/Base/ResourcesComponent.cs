/*
 * Asset bundles by name with reference counts, read from the hotfix folder when a downloaded copy
 * is there and from StreamingAssets otherwise, plus the bundle version file and bundle helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ETModel
{
    [ObjectSystem]
    public class ResourcesComponentAwakeSystem : AwakeSystem<ResourcesComponent>
    {
        public override void Awake(ResourcesComponent self)
        {
            // Publishes the awoken component through the static inst. The last instance awoken is
            // the one inst points to, until that instance is disposed.
            ResourcesComponent.inst = self;
        }
    }

    public class ResourcesComponent : Component
    {
        public static ResourcesComponent inst;

        /// <summary>
        /// Holds one loaded bundle and how many LoadOneBundle calls have not yet been matched by
        /// UnloadOneBundle.
        /// </summary>
        private class ABInfo
        {
            public AssetBundle AssetBundle;
            public int RefCount;
        }

        /// <summary>
        /// Keys are lowercased bundle names, so "UI.unity3d" and "ui.unity3d" share one entry and
        /// one count.
        /// </summary>
        private readonly Dictionary<string, ABInfo> bundles = new Dictionary<string, ABInfo>();

        public void LoadBundle(string assetBundleName) => this.LoadOneBundle(assetBundleName);

        /// <summary>
        /// A repeat load only raises the count. The first load reads the file, preferring a
        /// downloaded copy in the hotfix folder over the packaged one in StreamingAssets.
        /// </summary>
        public void LoadOneBundle(string assetBundleName)
        {
            assetBundleName = assetBundleName.ToLower();
            if (this.bundles.TryGetValue(assetBundleName, out ABInfo abInfo))
            {
                ++abInfo.RefCount;
                return;
            }
            string path = Path.Combine(PathHelper.AppHotfixResPath, assetBundleName);
            if (!File.Exists(path))
            {
                path = Path.Combine(Application.streamingAssetsPath, assetBundleName);
            }
            AssetBundle assetBundle = AssetBundle.LoadFromFile(path);
            // AssetBundle.LoadFromFile returns null for a missing or unreadable file. The throw
            // happens before anything is recorded, so the dictionary is left unchanged.
            if (assetBundle == null)
            {
                throw new Exception($"assets bundle not found: {assetBundleName}");
            }
            this.bundles[assetBundleName] = new ABInfo { AssetBundle = assetBundle, RefCount = 1 };
        }

        public ETTask LoadBundleAsync(string assetBundleName) => this.LoadOneBundleAsync(assetBundleName);

        /// <summary>
        /// Loads synchronously through LoadOneBundle and returns an already completed task.
        /// Awaiting it never yields, and a failure throws at the call rather than through the task.
        /// </summary>
        public ETTask LoadOneBundleAsync(string assetBundleName)
        {
            this.LoadOneBundle(assetBundleName);
            return ETTask.CompletedTask;
        }

        public void UnloadBundle(string assetBundleName) => this.UnloadOneBundle(assetBundleName);

        public void UnloadOneBundle(string assetBundleName)
        {
            assetBundleName = assetBundleName.ToLower();
            // Unknown names are ignored. Otherwise the count drops, and only reaching zero
            // unloads: two loads followed by one unload leave RefCount at 1 and the bundle loaded.
            if (!this.bundles.TryGetValue(assetBundleName, out ABInfo abInfo) || --abInfo.RefCount > 0)
            {
                return;
            }
            this.bundles.Remove(assetBundleName);
            // Unload(true) also destroys the objects loaded from the bundle, so assets returned by
            // GetAsset stop being usable.
            abInfo.AssetBundle.Unload(true);
        }

        public UnityEngine.Object GetAsset(string bundleName, string prefab)
        {
            // The bundle must already have been loaded, or this throws. LoadAsset returns null
            // when the bundle holds no asset of that name.
            if (!this.bundles.TryGetValue(bundleName.ToLower(), out ABInfo abInfo))
            {
                throw new Exception($"not found asset: {bundleName} {prefab}");
            }
            return abInfo.AssetBundle.LoadAsset(prefab);
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            base.Dispose();
            // Unloads every bundle whatever its remaining count.
            foreach (ABInfo abInfo in this.bundles.Values)
            {
                abInfo.AssetBundle.Unload(true);
            }
            this.bundles.Clear();
            // Another instance may have taken inst since this one was awoken, so only a handle
            // that still points here is cleared.
            if (inst == this)
            {
                inst = null;
            }
        }
    }

    public class FileVersionInfo
    {
        public string File;
        public string MD5;
        public long Size;
    }

    /// <summary>The Version.txt of a bundle set: its version and every file with MD5 and size.</summary>
    public class VersionConfig
    {
        public string Version;
        public long TotalSize;
        public Dictionary<string, FileVersionInfo> FileInfoDict = new Dictionary<string, FileVersionInfo>();

        /// <summary>
        /// For example, NewVersion(3) gives "3.0.0".
        /// </summary>
        public static string NewVersion(int major) => $"{major}.0.0";
    }

    public static class BundleHelper
    {
        /// <summary>
        /// Runs the scene's downloader until it succeeds, offering a retry after each failure.
        /// </summary>
        public static async ETTask<bool> DownloadBundle()
        {
            // Both components must already be on the scene. The retry flag tells DownloadAsync
            // whether to resume the previous attempt instead of starting over.
            FUIDownloaderComponent downloader = Game.Scene.GetComponent<FUIDownloaderComponent>();
            BundleDownloaderComponent bundleDownloader = Game.Scene.GetComponent<BundleDownloaderComponent>();
            bool retry = false;
            while (true)
            {
                try
                {
                    if (await downloader.DownloadAsync(retry))
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
                // A false answer from the retry prompt ends the loop and returns false. A true
                // answer goes round again.
                if (!await FUIDownloadView.ShowRetryAsync(downloader.LastError, null))
                {
                    return false;
                }
                // A start that listed its bundles is not repeated; the queue resumes where it failed.
                retry = bundleDownloader.bundles.Count > 0;
            }
        }

        /// <summary>The MD5 of a downloaded copy, else the packaged one's, else "".</summary>
        public static string GetBundleMD5(VersionConfig streamingVersionConfig, string bundleName)
        {
            string path = Path.Combine(PathHelper.AppHotfixResPath, bundleName);
            if (File.Exists(path))
            {
                // The hash of a downloaded copy is computed from the file itself, so it reflects
                // the bytes on disk rather than a recorded value.
                return MD5Helper.FileMD5(path);
            }
            if (streamingVersionConfig != null && streamingVersionConfig.FileInfoDict.TryGetValue(bundleName, out FileVersionInfo info))
            {
                return info.MD5;
            }
            return "";
        }
    }

    /// <summary>A FairyGUI package added from Resources/FUI/{name}_fui.</summary>
    public class FUIPackage
    {
        public readonly FairyGUI.UIPackage Package;

        public FUIPackage(string packageName)
        {
            this.Package = FairyGUI.UIPackage.AddPackage($"FUI/{packageName}");
        }
    }
}
