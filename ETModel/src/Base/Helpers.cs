/*
 * The framework's small static helpers: build defines, clock, JSON, paths, files, MD5, strings,
 * bundle names, random numbers and FairyGUI touch switching.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using FairyGUI;
using LitJson;
using UnityEngine;

namespace ETModel
{
    public static class Define
    {
        public static bool IsEditorMode = Application.isEditor;
        /// <summary>
        /// Loading is asynchronous everywhere except in the editor. The value is fixed when the
        /// class is first initialised.
        /// </summary>
        public static bool IsAsync = !IsEditorMode;
        public static bool IsOverseas = false;

        public static void Log()
        {
            global::Log.Info($"Define IsEditorMode={IsEditorMode} IsAsync={IsAsync} IsOverseas={IsOverseas}");
        }
    }

    public static class TimeHelper
    {
        /// <summary>Milliseconds since the Unix epoch.</summary>
        public static long ClientNow => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public static long Now => ClientNow;
    }

    public static class JsonHelper
    {
        public static string ToJson(this object obj) => JsonMapper.ToJson(obj);

        public static T FromJson<T>(string str)
        {
            // When JsonData is requested, the untyped parser is used instead of mapping onto a
            // typed object.
            if (typeof(T) == typeof(JsonData))
            {
                return (T)(object)JsonMapper.ToObject(str);
            }
            return JsonMapper.ToObject<T>(str);
        }
    }

    public static class PathHelper
    {
        /// <summary>Where downloaded bundles and the hotfix Version.txt live.</summary>
        public static string AppHotfixResPath => $"{Application.persistentDataPath}/Hotfix/";

        /// <summary>The packaged StreamingAssets as a URL for UnityWebRequest.</summary>
        public static string AppResPath4Web => Application.platform == RuntimePlatform.Android ? Application.streamingAssetsPath : $"file://{Application.streamingAssetsPath}";
    }

    public static class FileHelper
    {
        public static bool CheckFileExists(string path) => File.Exists(path);

        public static void CreateDirectories(string path) => Directory.CreateDirectory(path);

        /// <summary>
        /// Returns null instead of throwing when the file is missing.
        /// </summary>
        public static string LoadStringFormFile(string path) => File.Exists(path) ? File.ReadAllText(path) : null;

        public static void SaveStringToFile(string path, string content)
        {
            // Creates the parent folder first so writing to a new path succeeds. An existing file
            // is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        /// <summary>The path itself when free, otherwise the first "name_N.ext" that is.</summary>
        public static string MakeTempFileName(string path)
        {
            string dir = Path.GetDirectoryName(path), name = Path.GetFileNameWithoutExtension(path), ext = Path.GetExtension(path);
            // Each candidate is built from the original name, so suffixes do not pile up. If
            // "a/b.txt" and "a/b_1.txt" both exist, the result is "a/b_2.txt".
            for (int i = 1; File.Exists(path); ++i)
            {
                path = Path.Combine(dir, $"{name}_{i}{ext}");
            }
            return path;
        }

        /// <summary>1536 gives "1.50KB"; 5,242,880 gives "5.00MB".</summary>
        public static string TranslateFileSize(long size)
        {
            string[] units = { "B", "KB", "MB", "GB" };
            double value = size;
            int unit = 0;
            // The loop divides by 1024 until the value drops below 1024 or GB is reached. For
            // example, 1536 becomes 1.5 with unit 1, and 2 TB stops at GB as 2048.
            while (value >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                ++unit;
            }
            // Sizes below 1024 print as the raw integer with no decimals, so 512 gives "512B".
            return unit == 0 ? $"{size}B" : $"{value:0.00}{units[unit]}";
        }
    }

    public static class MD5Helper
    {
        /// <summary>
        /// Produces 32 lowercase hex characters for the 16-byte digest.
        /// </summary>
        public static string BytesMD5(byte[] bytes) => Convert.ToHexStringLower(MD5.HashData(bytes));

        public static string StringMD5(string str) => BytesMD5(Encoding.UTF8.GetBytes(str));

        public static string FileMD5(string filePath)
        {
            using (FileStream file = File.OpenRead(filePath))
            {
                // Hashes the stream directly, so the file is never read into memory all at once.
                return Convert.ToHexStringLower(MD5.HashData(file));
            }
        }
    }

    public static class StringHelper
    {
        public static byte[] ToByteArray(this string str) => Encoding.UTF8.GetBytes(str);

        /// <summary>
        /// For example, "{0}x{1}".Fmt(2, 3) gives "2x3".
        /// </summary>
        public static string Fmt(this string format, params object[] args) => string.Format(format, args);

        /// <summary>As Unity's UnEscapeURL, '+' stands for a space.</summary>
        public static string UnEscapeURL(this string url) => Uri.UnescapeDataString(url.Replace('+', ' '));
    }

    public static class AssetBundleHelper
    {
        /// <summary>
        /// For example, "config" gives "config.unity3d", which matches ConfigComponent's bundle
        /// name.
        /// </summary>
        public static string StringToAB(this string value) => value + ".unity3d";
    }

    public static class RandomHelper
    {
        /// <summary>A number in [lower, upper).</summary>
        public static int RandomNumber(int lower, int upper) => Random.Shared.Next(lower, upper);
    }

    public static class GComponentHelper
    {
        /// <summary>Switches touch on the component and, when asked, on all its children.</summary>
        public static void EnableTouch(GComponent component, bool enable, bool recursive)
        {
            // The component itself is switched even when recursive is false.
            component.touchable = enable;
            if (!recursive)
            {
                return;
            }
            for (int i = 0; i < component.numChildren; ++i)
            {
                GObject child = component.GetChildAt(i);
                // Each child is set directly, and child components are recursed into, so children
                // at every depth end up with the same value.
                child.touchable = enable;
                if (child is GComponent childComponent)
                {
                    EnableTouch(childComponent, enable, true);
                }
            }
        }
    }

    public static class EUIPackageHelper
    {
        public static ETTask<UIPackage> AddPackageAsync(string packageName)
        {
            // Requires an EUIPackageComponent on the scene. Without one, GetComponent returns null
            // and this call throws.
            return Game.Scene.GetComponent<EUIPackageComponent>().AddPackageAsync(packageName);
        }
    }
}
