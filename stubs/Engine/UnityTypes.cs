/*
 * Stand-in for Unity's value types, assets and device bridges (host program, not rebuilt): plain
 * data with only the members the project's code calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 down => new Vector2(0, -1);
        public static Vector2 left => new Vector2(-1, 0);
        public static Vector2 right => new Vector2(1, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public static float SqrMagnitude(Vector2 a) => a.x * a.x + a.y * a.y;
        public void Set(float newX, float newY) { x = newX; y = newY; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z + w * w);
    }

    /// <summary>A transform matrix; only scale and translation are kept.</summary>
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color clear => new Color(0, 0, 0, 0);

        public static Color HSVToRGB(float h, float s, float v)
        {
            float i = (float)Math.Floor(h * 6), f = h * 6 - i, p = v * (1 - s), q = v * (1 - f * s), t = v * (1 - (1 - f) * s);
            switch ((int)i % 6)
            {
                case 0: return new Color(v, t, p);
                case 1: return new Color(q, v, p);
                case 2: return new Color(p, v, t);
                case 3: return new Color(p, q, v);
                case 4: return new Color(t, p, v);
                default: return new Color(v, p, q);
            }
        }
        /// <summary>Each channel is clamped to 0–1 first, as Unity does.</summary>
        public static implicit operator Color32(Color c) => new Color32((byte)(Math.Clamp(c.r, 0, 1) * 255), (byte)(Math.Clamp(c.g, 0, 1) * 255), (byte)(Math.Clamp(c.b, 0, 1) * 255), (byte)(Math.Clamp(c.a, 0, 1) * 255));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float xMin => x;
        public float yMin => y;
        public float xMax => x + width;
        public float yMax => y + height;
    }

    public struct RectInt
    {
        public int x, y, width, height;
        public RectInt(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Abs(float a) => Math.Abs(a);
        public static int Abs(int a) => Math.Abs(a);
        public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
        public static int Clamp(int v, int min, int max) => Math.Clamp(v, min, max);
        /// <summary>
        /// A negative t is not wrapped into range here: PingPong(-0.5, 1) gives -0.5, whereas Unity
        /// gives 0.5.
        /// </summary>
        public static float PingPong(float t, float length) { t %= 2 * length; return length - Math.Abs(t - length); }
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public class Shader : Object
    {
        /// <summary>
        /// Find never gives null here, whereas Unity gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { this.shader = source.shader; this.values = new Dictionary<int, object>(source.values); }
        public void SetColor(int id, Color c) => values[id] = c;
        public void SetColor(string name, Color c) => SetColor(Shader.PropertyToID(name), c);
        public void SetFloat(int id, float v) => values[id] = v;
        public void SetFloat(string name, float v) => SetFloat(Shader.PropertyToID(name), v);
        public Color GetColor(int id) => values.TryGetValue(id, out object v) ? (Color)v : default;
        public float GetFloat(int id) => values.TryGetValue(id, out object v) ? (float)v : 0;
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        /// <summary>The texture's pixels, bottom row first, as Unity keeps them.</summary>
        public Color32[] pixels;
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format;
        /// <summary>
        /// The mipChain argument is ignored, and pixels are held as Color32 whatever the format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            this.width = width; this.height = height; this.format = format;
            this.pixels = new Color32[width * height];
        }

        /// <summary>Takes RGBA rows from the top down, as decoders give them; pixels are kept bottom row first, as Unity keeps them.</summary>
        internal void SetTopDownRgba(byte[] data, int width, int height)
        {
            this.width = width; this.height = height;
            this.pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                int i = ((height - 1 - y) * width + x) * 4;
                this.pixels[y * width + x] = new Color32(data[i], data[i + 1], data[i + 2], data[i + 3]);
            }
        }

        public Color32[] GetPixels32(int miplevel = 0) => (Color32[])this.pixels.Clone();

        /// <summary>Writes a block of pixels, bottom row first, at x, y.</summary>
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            for (int row = 0; row < blockHeight; row++)
            for (int col = 0; col < blockWidth; col++)
            {
                if (x + col < this.width && y + row < this.height) this.pixels[(y + row) * this.width + x + col] = colors[row * blockWidth + col];
            }
        }

        /// <summary>Reads from the active render target; nothing is rendered here, so the cleared pixels stay.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                this.SetTopDownRgba(image.Data, image.Width, image.Height);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.pixels = new Color32[width * height]; }
        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary does nothing, whereas Unity pools
        /// temporary textures.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depth = 0) => new RenderTexture(width, height, depth);
        public static void ReleaseTemporary(RenderTexture rt) { }
    }

    /// <summary>Texture copies, made on the pixels; nothing is drawn.</summary>
    public static class Graphics
    {
        /// <summary>Copies a region of src to x, y of dst, rows counted from the bottom.</summary>
        public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight, Texture dst, int dstElement, int dstMip, int dstX, int dstY)
        {
            for (int row = 0; row < srcHeight; row++)
            {
                // The element and mip arguments are ignored.
                Array.Copy(src.pixels, (srcY + row) * src.width + srcX, dst.pixels, (dstY + row) * dst.width + dstX, srcWidth);
            }
        }
    }

    public enum CameraType { Game = 1 }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum StereoTargetEyeMask { None = 0 }

    public class WaitForEndOfFrame { }

    public static class LayerMask
    {
        private static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string layerName) => Array.IndexOf(Layers, layerName);
    }

    /// <summary>A camera holds its settings; the renderer is not rebuilt, so Render draws nothing.</summary>
    public class Camera : Behaviour
    {
        public static Camera main;
        public float aspect = 1, orthographicSize = 5, nearClipPlane = 0.3f, farClipPlane = 1000;
        public int cullingMask = -1;
        public CameraType cameraType = CameraType.Game;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;
        public bool orthographic, allowHDR, allowMSAA;
        public StereoTargetEyeMask stereoTargetEye;
        public RenderTexture targetTexture;
        public void Render() { }
    }

    public class AudioListener : Behaviour
    {
    }

    /// <summary>An audio clip that has a name and a length; it holds no samples.</summary>
    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>Tracks play state and time against the clock; it plays no sound.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float volume = 1;
        public float pitch = 1;
        public bool playOnAwake;
        private float startedAt = -1, pausedTime;

        /// <summary>
        /// Time runs with the wall clock whatever the pitch, and a started clip that is not looping
        /// stops counting as playing once time reaches its length: a clip of length 2 played at 10
        /// is playing at 11.5 but not at 12.5.
        /// </summary>
        public bool isPlaying => this.startedAt >= 0 && (this.loop || this.time < (this.clip?.length ?? 0));

        public float time
        {
            get => this.startedAt < 0 ? this.pausedTime : Time.time - this.startedAt;
            set => this.startedAt = this.startedAt < 0 ? -1 : Time.time - value;
        }

        public void Play() { this.startedAt = Time.time; this.pausedTime = 0; }
        public void Stop() { this.startedAt = -1; this.pausedTime = 0; }
        public void Pause() { if (this.startedAt >= 0) { this.pausedTime = this.time; this.startedAt = -1; } }
        public void UnPause() { if (this.startedAt < 0) this.startedAt = Time.time - this.pausedTime; }
        /// <summary>
        /// The given clip is ignored and the source's own clip restarts, whereas Unity plays c over
        /// whatever is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip c) => this.Play();
    }

    /// <summary>
    /// An asset bundle is a zip archive whose entries are its assets: text and bytes load as
    /// TextAsset, .png/.jpg as Texture2D, .ogg/.mp3/.wav entries as AudioClip (their text is the
    /// length in seconds).
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> assets = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A bundle shipped unpacked is a folder holding its assets as files.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (Directory.Exists(path))
            {
                AssetBundle folder = new AssetBundle();
                foreach (string file in Directory.GetFiles(path)) folder.assets[Path.GetFileName(file)] = File.ReadAllBytes(file);
                return folder;
            }
            if (!File.Exists(path)) return null;
            return LoadFromMemory(File.ReadAllBytes(path));
        }

        /// <summary>
        /// Data that is not a zip archive throws here, whereas Unity returns null for data it
        /// cannot load.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] data)
        {
            AssetBundle bundle = new AssetBundle();
            using ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
            foreach (ZipArchiveEntry entry in zip.Entries)
            {
                using MemoryStream ms = new MemoryStream();
                entry.Open().CopyTo(ms);
                bundle.assets[entry.FullName] = ms.ToArray();
            }
            return bundle;
        }

        public Object[] LoadAllAssets() => this.assets.Keys.Select(this.LoadAsset).ToArray();

        public Object LoadAsset(string name)
        {
            string key = this.assets.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase) || string.Equals(k, Path.GetFileName(name), StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase));
            if (key == null) return null;
            string ext = Path.GetExtension(key).ToLowerInvariant();
            if (ext == ".png" || ext == ".jpg")
            {
                Texture2D texture = new Texture2D(1, 1) { name = Path.GetFileNameWithoutExtension(key) };
                texture.LoadImage(this.assets[key]);
                return texture;
            }
            if (ext == ".ogg" || ext == ".mp3" || ext == ".wav")
            {
                float.TryParse(System.Text.Encoding.UTF8.GetString(this.assets[key]), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float length);
                return new AudioClip { name = Path.GetFileNameWithoutExtension(key), length = length };
            }
            return new TextAsset(this.assets[key]) { name = Path.GetFileNameWithoutExtension(key) };
        }

        /// <summary>
        /// The first match by name is cast, so a same-named asset of another type gives null,
        /// whereas Unity picks the asset of type T.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object => this.LoadAsset(name) as T;

        /// <summary>
        /// The flag is ignored, and assets already loaded stay usable, whereas Unity destroys them
        /// when the flag is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => this.assets.Clear();
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Every call made on any Java object, as "Class.method", with its arguments.</summary>
        public static readonly List<(string method, object[] args)> Calls = new List<(string, object[])>();
        /// <summary>What a call returns, by "Class.method"; a call with no entry returns default.</summary>
        public static readonly Dictionary<string, object> Returns = new Dictionary<string, object>();
        public readonly string className;

        /// <summary>
        /// No Java runs: constructor arguments are dropped, and every call, static call and field
        /// read is only recorded in Calls under "Class.member".
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string method, params object[] args) => Calls.Add((this.className + "." + method, args));

        public T Call<T>(string method, params object[] args)
        {
            this.Call(method, args);
            // A stored value of the wrong type for T throws on the cast.
            if (Returns.TryGetValue(this.className + "." + method, out object v)) return (T)v;
            // A Java object no answer is set for stands for itself, named after the call that gave it.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(method) : default;
        }

        public void CallStatic(string method, params object[] args) => this.Call(method, args);
        public T CallStatic<T>(string method, params object[] args) => this.Call<T>(method, args);
        public T GetStatic<T>(string field) => this.Call<T>(field);
        public T Get<T>(string field) => this.Call<T>(field);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class SerializeField : Attribute { }
    /// <summary>
    /// The constructor arguments are dropped, whereas Unity's attributes keep them in fields such
    /// as header.
    /// </summary>
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class HideInInspector : Attribute { }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { } }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.Scripting
{
    public class PreserveAttribute : System.Attribute { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
