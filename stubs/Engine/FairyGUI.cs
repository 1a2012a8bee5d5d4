/*
 * Stand-in for the FairyGUI UI library (outside code): plain display objects that hold the state
 * the project's code sets, built from a package description, with no rendering. A package
 * description is XML: <package id name> holds <component id name [extension]> items, each with
 * <controller name pages>, child elements (component src=itemId, text, graph, image, button,
 * progressbar, label, loader, loader3D, list) and <transition name>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    public class EventContext
    {
        public object sender;
        public object data;
        public InputEvent inputEvent = new InputEvent();
    }

    public class InputEvent
    {
        public KeyCode keyCode;
    }

    public enum KeyCode { None, Backspace = 8, Return = 13, KeypadEnter = 271 }

    public class EventListener
    {
        private readonly object owner;
        private EventCallback0 callback0;
        private EventCallback1 callback1;
        public EventListener(object owner = null) { this.owner = owner; }
        public bool isEmpty => this.callback0 == null && this.callback1 == null;
        public void Add(EventCallback0 c) => this.callback0 += c;
        public void Add(EventCallback1 c) => this.callback1 += c;
        public void Remove(EventCallback0 c) => this.callback0 -= c;
        public void Remove(EventCallback1 c) => this.callback1 -= c;
        public void Set(EventCallback0 c) { this.Clear(); this.callback0 = c; }
        public void Set(EventCallback1 c) { this.Clear(); this.callback1 = c; }
        public void Clear() { this.callback0 = null; this.callback1 = null; }
        public static EventListener operator +(EventListener listener, EventCallback0 c) { listener.Add(c); return listener; }
        public static EventListener operator -(EventListener listener, EventCallback0 c) { listener.Remove(c); return listener; }
        public void Call(object data = null)
        {
            this.callback0?.Invoke();
            this.callback1?.Invoke(new EventContext { sender = this.owner, data = data, inputEvent = data as InputEvent ?? new InputEvent() });
        }
    }

    public class Controller
    {
        public string name;
        public int pageCount = 2;
        /// <summary>
        /// There is no range check and no change event here; FairyGUI rejects an index that is not
        /// below pageCount and notifies listeners.
        /// </summary>
        public int selectedIndex { get; set; }
        public void SetSelectedIndex(int value) => this.selectedIndex = value;
    }

    public delegate void PlayCompleteCallback();

    public class Transition
    {
        public string name;
        public bool playing { get; private set; }
        public bool Paused { get; private set; }
        private PlayCompleteCallback onCompleteCallback;
        public EventListener onComplete = new EventListener();

        /// <summary>A transition has no length here: it finishes when the host's next frame ends it, or at once.</summary>
        public void Play(PlayCompleteCallback onComplete = null) => this.Play(1, 0, onComplete);
        /// <summary>
        /// Here times and delay are ignored, and the transition completes at once unless it is
        /// paused; FairyGUI plays it over its length, repeated times times, after delay.
        /// </summary>
        public void Play(int times, float delay, PlayCompleteCallback onComplete = null)
        {
            this.playing = true;
            this.onCompleteCallback = onComplete;
            this.Complete();
        }
        /// <summary>
        /// This plays forward, the same as Play; FairyGUI runs the transition backwards.
        /// </summary>
        public void PlayReverse(PlayCompleteCallback onComplete = null) => this.Play(onComplete);
        public void Stop() => this.Stop(true, false);
        /// <summary>
        /// setToComplete is ignored and nothing is moved to an end state, unlike FairyGUI, which
        /// applies the final frame when it is true.
        /// </summary>
        public void Stop(bool setToComplete, bool processCallback)
        {
            if (!this.playing) return;
            this.playing = false;
            if (processCallback) this.onCompleteCallback?.Invoke();
        }
        public void SetPaused(bool paused)
        {
            this.Paused = paused;
            if (!paused && this.playing) this.Complete();
        }
        private void Complete()
        {
            if (this.Paused) return;
            this.playing = false;
            PlayCompleteCallback c = this.onCompleteCallback;
            this.onCompleteCallback = null;
            c?.Invoke();
            this.onComplete.Call();
        }
    }

    public class GObject
    {
        public string name = "";
        public string id = "";
        public float x, y, alpha = 1, rotation;
        public float width = 100, height = 100;
        public bool visible = true, touchable = true, grayed;
        public bool enabled { get => this.touchable; set { this.touchable = value; this.grayed = !value; } }
        public DisplayObject displayObject { get; } = new DisplayObject();
        public object data;
        public GComponent parent { get; internal set; }
        public PackageItem packageItem;
        public bool isDisposed { get; private set; }
        public EventListener onClick { get; } = new EventListener();
        public EventListener onKeyDown { get; }
        public EventListener onAddedToStage { get; } = new EventListener();
        public EventListener onRemovedFromStage { get; } = new EventListener();
        public string resourceURL => this.packageItem == null ? null : "ui://" + this.packageItem.owner.id + this.packageItem.id;
        public bool onStage => this.parent != null && (this.parent is GRoot || this.parent.onStage);
        public virtual string text { get; set; } = "";
        public virtual string icon { get; set; }
        public Vector2 size => new Vector2(this.width, this.height);
        public GObject() { this.onKeyDown = new EventListener(this); }
        public void SetSize(float w, float h) { this.width = w; this.height = h; }
        public void SetXY(float x, float y) { this.x = x; this.y = y; }
        /// <summary>
        /// z is dropped here; FairyGUI also sets the object's z.
        /// </summary>
        public void SetPosition(float x, float y, float z) { this.x = x; this.y = y; }
        public void Center() { if (GRoot.inst != null) { this.x = (GRoot.inst.width - this.width) / 2; this.y = (GRoot.inst.height - this.height) / 2; } }
        public void MakeFullScreen() => this.SetSize(GRoot.inst.width, GRoot.inst.height);
        /// <summary>With restraint the gaps UIConfig keeps at the top and bottom stay clear.</summary>
        public void MakeFullScreen(bool restraint)
        {
            this.MakeFullScreen();
            if (restraint) { this.y = UIConfig.fFullScreenGapTop; this.height -= UIConfig.fFullScreenGapTop + UIConfig.fFullScreenGapBot; }
        }
        public void RemoveFromParent() => this.parent?.RemoveChild(this);
        public GComponent asCom => this as GComponent;
        public GTextField asTextField => this as GTextField;
        public GLoader asLoader => this as GLoader;
        public GButton asButton => this as GButton;
        public Vector2 LocalToGlobal(Vector2 pt) => new Vector2(pt.x + this.x + (this.parent?.LocalToGlobal(Vector2.zero).x ?? 0), pt.y + this.y + (this.parent?.LocalToGlobal(Vector2.zero).y ?? 0));
        /// <summary>
        /// The root is ignored and no scale is applied; FairyGUI converts the point into that
        /// root's coordinates.
        /// </summary>
        public Vector2 LocalToRoot(Vector2 pt, GRoot root) => this.LocalToGlobal(pt);
        public virtual void Dispose()
        {
            if (this.isDisposed) return;
            this.isDisposed = true;
            this.RemoveFromParent();
        }
        internal virtual void Setup(XML xml) { }
    }

    public class GComponent : GObject
    {
        private readonly List<GObject> children = new List<GObject>();
        private readonly List<Controller> controllers = new List<Controller>();
        private readonly List<Transition> transitions = new List<Transition>();
        public ScrollPane scrollPane;
        public int numChildren => this.children.Count;
        public GObject[] GetChildren() => this.children.ToArray();

        public GObject AddChild(GObject child) => this.AddChildAt(child, this.children.Count);

        public GObject AddChildAt(GObject child, int index)
        {
            child.parent?.RemoveChild(child);
            // An index past the end is clamped to an append here, where FairyGUI throws on an
            // out-of-range index.
            this.children.Insert(Math.Min(index, this.children.Count), child);
            child.parent = this;
            // onAddedToStage fires on every add, even under a parent that is not on stage;
            // FairyGUI fires it only when the object reaches the stage.
            child.onAddedToStage.Call();
            return child;
        }

        public GObject RemoveChild(GObject child, bool dispose = false)
        {
            if (this.children.Remove(child))
            {
                child.parent = null;
                child.onRemovedFromStage.Call();
                if (dispose) child.Dispose();
            }
            return child;
        }

        public void RemoveChildren() { foreach (GObject c in this.children.ToArray()) this.RemoveChild(c); }
        public GObject GetChildAt(int index) => this.children[index];
        public GObject GetChild(string name) => this.children.FirstOrDefault(c => c.name == name);
        public int GetChildIndex(GObject child) => this.children.IndexOf(child);
        public Controller GetControllerAt(int index) => this.controllers[index];
        public Controller GetController(string name) => this.controllers.FirstOrDefault(c => c.name == name);
        public Transition GetTransitionAt(int index) => this.transitions[index];
        public Transition GetTransition(string name) => this.transitions.FirstOrDefault(c => c.name == name);

        public override void Dispose()
        {
            foreach (GObject c in this.children.ToArray()) c.Dispose();
            base.Dispose();
        }

        internal override void Setup(XML xml)
        {
            this.ConstructFromXML(xml);
            this.AfterConstructFromXML();
        }

        protected virtual void ConstructFromXML(XML xml)
        {
            if (xml == null) return;
            foreach (XML e in xml.Elements())
            {
                switch (e.name)
                {
                    case "controller":
                        this.controllers.Add(new Controller { name = e.GetAttribute("name"), pageCount = e.GetAttributeInt("pages", 2) });
                        break;
                    case "transition":
                        this.transitions.Add(new Transition { name = e.GetAttribute("name") });
                        break;
                    default:
                        GObject child = e.name == "component" ? this.packageItem.owner.CreateObjectById(e.GetAttribute("src")) : UIObjectFactory.NewObject(e.name);
                        child.name = e.GetAttribute("name") ?? "";
                        child.text = e.GetAttribute("text") ?? child.text;
                        this.AddChild(child);
                        break;
                }
            }
        }

        protected virtual void AfterConstructFromXML() { }
    }

    /// <summary>The display object behind a GObject: its transform in the scene.</summary>
    public class DisplayObject
    {
        public Transform cachedTransform { get; } = new GameObject("DisplayObject").transform;
    }

    /// <summary>Scrolls a view of viewHeight over contentHeight; posY stays within the content.</summary>
    public class ScrollPane
    {
        public float posX, posY, viewHeight, contentHeight;
        /// <summary>
        /// ani is ignored and the move is instant.
        /// </summary>
        public void SetPosY(float value, bool ani = false) => this.posY = Math.Max(0, Math.Min(value, this.contentHeight - this.viewHeight));
        public void ScrollTop() => this.posY = 0;
        /// <summary>
        /// posY is left at float.MaxValue without the clamp SetPosY applies; FairyGUI scrolls to
        /// the end of the content.
        /// </summary>
        public void ScrollBottom() => this.posY = float.MaxValue;
    }

    public class GRoot : GComponent
    {
        private static GRoot _inst;
        public static GRoot inst => _inst ??= new GRoot { width = UnityEngine.Screen.width, height = UnityEngine.Screen.height };

        /// <summary>
        /// screenMatchMode is ignored and the scale always follows the width; FairyGUI matches
        /// width, height or both according to the mode.
        /// </summary>
        public void SetContentScaleFactor(int designResolutionX, int designResolutionY, UIContentScaler.ScreenMatchMode screenMatchMode)
        {
            UIContentScaler.scaleFactor = UnityEngine.Screen.width / (float)designResolutionX;
            this.width = designResolutionX;
            this.height = UnityEngine.Screen.height / UIContentScaler.scaleFactor;
        }

        /// <summary>
        /// The popup is only added, with no positioning; FairyGUI places it and closes it on a
        /// click outside.
        /// </summary>
        public void ShowPopup(GObject popup) => this.AddChild(popup);
        /// <summary>
        /// A null argument hides nothing here; in FairyGUI, HidePopup with no popup closes every
        /// open popup.
        /// </summary>
        public void HidePopup(GObject popup = null) => popup?.RemoveFromParent();
    }

    public static class UIContentScaler
    {
        public enum ScreenMatchMode { MatchWidthOrHeight, MatchWidth, MatchHeight }
        public static float scaleFactor = 1;
    }

    public static class UIConfig
    {
        public static string defaultFont = "";
        public static NAudioClip buttonSound;
        public static float fFullScreenGapTop;
        public static float fFullScreenGapBot;
    }

    public class StageCamera : MonoBehaviour
    {
        public static Camera main = new GameObject("Stage Camera").AddComponent<Camera>();
    }

    public class Stage
    {
        public static Stage inst { get; } = new Stage();
        public float soundVolume = 1;
        public EventListener onKeyDown { get; } = new EventListener();
    }

    public class GTextField : GObject
    {
        private readonly Dictionary<string, string> vars = new Dictionary<string, string>();
        public string template = "";
        public AutoSizeType autoSize;
        public TextField textField { get; } = new TextField();
        public TextFormat textFormat = new TextFormat();
        public Color color;
        public bool UBBEnabled;

        public GTextField SetVar(string name, string value)
        {
            if (this.vars.Count == 0) this.template = this.text;
            this.vars[name] = value;
            return this;
        }

        public void FlushVars()
        {
            // A variable stands as {name} or {name=default}; one not set shows its default.
            this.text = System.Text.RegularExpressions.Regex.Replace(this.template, @"\{(\w+)(?:=([^}]*))?\}", m => this.vars.TryGetValue(m.Groups[1].Value, out string v) ? v : m.Groups[2].Value);
        }
    }

    public enum AutoSizeType { None, Both, Height, Shrink }

    /// <summary>The text's display object; applyEffect gets the vertex colours, four a character.</summary>
    public class TextField
    {
        public Action<IList<Color32>> applyEffect;
    }

    public class TextFormat
    {
        public int size = 24;
        public Color color;
        public string font;
    }

    public class GRichTextField : GTextField { }
    public class GTextInput : GTextField { public int maxLength; public string promptText; }
    public class GGraph : GObject { public Color color; }
    public class GImage : GObject { public Color color; public float fillAmount = 1; }
    public class GGroup : GObject { }

    public class GButton : GComponent
    {
        public bool selected;
        public string title { get => this.text; set => this.text = value; }
        public void FireClick(bool downEffect = true) => this.onClick.Call();
    }

    public class GLabel : GComponent
    {
        public string title { get => this.text; set => this.text = value; }
        public Color titleColor;
        public GTextField GetTextField() => this.GetChild("title") as GTextField;
    }

    public class GProgressBar : GComponent
    {
        public double min, max = 100, value;
    }

    public class GList : GComponent
    {
        public delegate void ListItemRenderer(int index, GObject item);
        public ListItemRenderer itemRenderer;
        /// <summary>
        /// Setting numItems neither creates items nor calls itemRenderer; FairyGUI's list builds
        /// that many items and renders each one.
        /// </summary>
        public int numItems { get; set; }
        public void ScrollToView(int index) { }
        public void SetVirtual() { }
        public void RefreshVirtualList() { }
    }

    public class GLoader3D : GObject
    {
        public string url;
        public Color color;
        public string animationName;
        public bool loop, playing = true;
        public Spine.Unity.SkeletonAnimation spineAnimation { get; private set; }
        public Spine.Unity.SkeletonDataAsset DataAsset { get; private set; }
        public Material material;
        public readonly List<Material> CacheMaterials = new List<Material>();
        private readonly List<Action> cachedAnimations = new List<Action>();
        private bool _download;
        public static Action<GLoader3D, string, bool, int, PlayCompleteCallback> SpinePlay;
        public static Action<GLoader3D, string[], bool, int, PlayCompleteCallback> SpinePlaySeq;

        /// <summary>True while the skeleton is still downloading; when it ends, the animations asked for meanwhile play.</summary>
        public bool download
        {
            get => this._download;
            set
            {
                this._download = value;
                if (value) return;
                Action[] plays = this.cachedAnimations.ToArray();
                this.cachedAnimations.Clear();
                foreach (Action play in plays) play();
            }
        }

        public void CachedAnimations(string[] names, bool loop, int index, PlayCompleteCallback completeCallback)
        {
            this.cachedAnimations.Add(() =>
            {
                if (names.Length == 1) SpinePlay(this, names[0], loop, index, completeCallback);
                else SpinePlaySeq(this, names, loop, index, completeCallback);
            });
        }

        public void CacheAllMaterial()
        {
            this.CacheMaterials.Clear();
            if (this.material != null) this.CacheMaterials.Add(this.material);
            this.CacheMaterials.AddRange(this.spineAnimation.CustomMaterialOverride.Values);
        }

        public void SetSpine(Spine.Unity.SkeletonDataAsset asset, int width, int height, Vector2 anchor)
        {
            this.DataAsset = asset;
            this.spineAnimation = asset == null ? null : new Spine.Unity.SkeletonAnimation(asset);
        }
    }

    public enum FillMethod { None, Horizontal, Vertical, Radial90, Radial180, Radial360 }
    public enum LoaderFillType { None, Scale, ScaleMatchHeight, ScaleMatchWidth, ScaleFree, ScaleNoBorder }
    public enum DestroyMethod { Destroy, Unload, None, ReleaseTemp, Custom }

    /// <summary>A loader resolves ui:// urls from packages and hands other urls to LoadExternal.</summary>
    public class GLoader : GObject
    {
        private string _url;
        public NTexture texture { get; set; }
        public LoaderFillType fill;
        public bool autoSize;
        public Color color;
        protected byte[] bytes;

        public string url
        {
            get => this._url;
            set
            {
                if (this._url == value) return;
                this.ClearContent();
                this._url = value;
                if (!string.IsNullOrEmpty(value) && !value.StartsWith("ui://"))
                {
                    this.TranslateUrl(value);
                    this.LoadExternal();
                }
            }
        }

        public override string icon { get => this.url; set => this.url = value; }

        protected virtual string TranslateUrl(string sUrl) => sUrl;
        protected virtual void LoadExternal() { }
        protected virtual void FreeExternal(NTexture tex) { }

        protected void onExternalLoadSuccess(NTexture tex) => this.texture = tex;
        protected void onExternalLoadFailed() => this.texture = null;

        private void ClearContent()
        {
            if (this.texture != null) this.FreeExternal(this.texture);
            this.texture = null;
        }

        public override void Dispose()
        {
            this.ClearContent();
            base.Dispose();
        }
    }

    /// <summary>A texture handle counted by its users, as FairyGUI's NTexture is.</summary>
    public class NTexture
    {
        public Texture nativeTexture { get; }
        public Rect uvRect;
        public int refCount;
        public DestroyMethod destroyMethod;
        private readonly Rect region;
        public int width => this.region.width > 0 ? (int)this.region.width : this.nativeTexture?.width ?? 0;
        public int height => this.region.height > 0 ? (int)this.region.height : this.nativeTexture?.height ?? 0;
        /// <summary>
        /// Each texture is its own root here, even a region; FairyGUI returns the texture the
        /// region was cut from.
        /// </summary>
        public NTexture root => this;
        public NTexture(Texture texture) { this.nativeTexture = texture; }
        /// <summary>A region of a texture, such as an image placed in an atlas.</summary>
        public NTexture(Texture texture, Rect region) { this.nativeTexture = texture; this.region = region; this.uvRect = region; }
        public void AddRef() => this.refCount++;
        public void ReleaseRef() => this.refCount--;
        /// <summary>
        /// Dispose frees nothing here; FairyGUI releases the native texture according to
        /// destroyMethod.
        /// </summary>
        public void Dispose() { }
    }

    public class NAudioClip
    {
        public AudioClip nativeClip;
        public NAudioClip(AudioClip clip) { this.nativeClip = clip; }
    }

    public class PackageItem
    {
        public UIPackage owner;
        public string id, name, extension;
        public XML xml;
        public object skeletonAsset;
    }

    public static class UIObjectFactory
    {
        private static readonly Dictionary<string, Type> Extensions = new Dictionary<string, Type>();
        public delegate GLoader GLoaderCreator();
        private static GLoaderCreator loaderCreator = () => new GLoader();

        public static void SetPackageItemExtension(string url, Type type) => Extensions[url] = type;
        public static void SetLoaderExtension(GLoaderCreator creator) => loaderCreator = creator;

        internal static GObject NewObject(PackageItem item)
        {
            Extensions.TryGetValue("ui://" + item.owner.id + item.id, out Type type);
            GObject obj = type != null ? (GObject)Activator.CreateInstance(type) : NewObject(item.extension ?? "component");
            obj.packageItem = item;
            return obj;
        }

        internal static GObject NewObject(string kind)
        {
            switch (kind.ToLowerInvariant())
            {
                case "text": return new GTextField();
                case "richtext": return new GRichTextField();
                case "input": return new GTextInput();
                case "graph": return new GGraph();
                case "image": return new GImage();
                case "group": return new GGroup();
                case "button": return new GButton();
                case "label": return new GLabel();
                case "progressbar": return new GProgressBar();
                case "list": return new GList();
                case "loader": return loaderCreator();
                case "loader3d": return new GLoader3D();
                default: return new GComponent();
            }
        }
    }

    public class UIPackage
    {
        public delegate UnityEngine.Object LoadResource(string name, string extension, Type type, out DestroyMethod destroyMethod);
        public delegate UnityEngine.Object LoadResourceAsync(string name, string extension, Type type, PackageItem item);
        public delegate UnityEngine.Object LoadResourceEx(string packageName, string name, string extension, Type type, out DestroyMethod destroyMethod);

        private static readonly Dictionary<string, UIPackage> PackagesById = new Dictionary<string, UIPackage>();
        private static readonly Dictionary<string, UIPackage> PackagesByName = new Dictionary<string, UIPackage>();
        private readonly Dictionary<string, PackageItem> items = new Dictionary<string, PackageItem>();

        public static string branch;
        public static XML stringsSource;
        public static Func<string, string, Action, bool> AddDownload;
        public static event Action<UnityEngine.Object> UnloadObjectCallback;

        public string id { get; private set; }
        public string name { get; private set; }
        public LoadResourceEx loader;

        public static UIPackage AddPackage(byte[] descData, string assetNamePrefix, LoadResourceEx loadFunc)
        {
            XML xml = new XML(System.Text.Encoding.UTF8.GetString(descData));
            UIPackage pkg = new UIPackage { id = xml.GetAttribute("id"), name = xml.GetAttribute("name"), loader = loadFunc };
            foreach (XML e in xml.Elements())
            {
                PackageItem item = new PackageItem { owner = pkg, id = e.GetAttribute("id"), name = e.GetAttribute("name"), extension = e.GetAttribute("extension"), xml = e };
                pkg.items[item.id] = item;
            }
            PackagesById[pkg.id] = pkg;
            PackagesByName[pkg.name] = pkg;
            return pkg;
        }

        /// <summary>Adds a package from Resources: {path}_fui is its description, {path}_{name} its resources.</summary>
        public static UIPackage AddPackage(string descFilePath)
        {
            TextAsset desc = Resources.Load<TextAsset>(descFilePath + "_fui");
            if (desc == null) throw new Exception("FairyGUI: Cannot load ui package in '" + descFilePath + "'");
            return AddPackage(desc.bytes, descFilePath, (string pkg, string name, string extension, Type type, out DestroyMethod destroyMethod) =>
            {
                destroyMethod = DestroyMethod.Unload;
                return Resources.Load<UnityEngine.Object>(descFilePath + "_" + name);
            });
        }

        public static void RemovePackage(string packageIdOrName)
        {
            UIPackage pkg = GetByName(packageIdOrName) ?? GetById(packageIdOrName);
            if (pkg == null) throw new Exception("unknown package: " + packageIdOrName);
            PackagesById.Remove(pkg.id);
            PackagesByName.Remove(pkg.name);
        }

        public static UIPackage GetByName(string name) => name != null && PackagesByName.TryGetValue(name, out UIPackage p) ? p : null;
        public static UIPackage GetById(string id) => id != null && PackagesById.TryGetValue(id, out UIPackage p) ? p : null;

        public static void SetStringsSource(XML source) => stringsSource = source;

        public static GObject CreateObject(string pkgName, string resName)
        {
            UIPackage pkg = GetByName(pkgName);
            PackageItem item = pkg?.GetItemByName(resName);
            if (item == null) throw new Exception($"FairyGUI: resource not found - {resName} in {pkgName}");
            return pkg.CreateObjectById(item.id);
        }

        internal GObject CreateObjectById(string itemId)
        {
            if (!this.items.TryGetValue(itemId, out PackageItem item)) throw new Exception($"FairyGUI: item not found - {itemId} in {this.name}");
            GObject obj = UIObjectFactory.NewObject(item);
            obj.Setup(item.xml);
            return obj;
        }

        public PackageItem GetItemByName(string resName) => this.items.Values.FirstOrDefault(i => i.name == resName);

        /// <summary>Loads an item's resource (a sound, a spine skeleton, a texture) through the package's loader.</summary>
        public static object GetItemAssetByURL(string url)
        {
            if (url == null || !url.StartsWith("ui://")) return null;
            string rest = url.Substring(5);
            int slash = rest.IndexOf('/');
            UIPackage pkg = slash > 0 ? GetByName(rest.Substring(0, slash)) : GetById(rest.Substring(0, Math.Min(8, rest.Length)));
            // An id-form url with no slash yields no item here; FairyGUI resolves items by package
            // id and item id.
            PackageItem item = slash > 0 ? pkg?.GetItemByName(rest.Substring(slash + 1)) : null;
            if (item == null || pkg.loader == null) return null;
            UnityEngine.Object asset = pkg.loader(pkg.name, item.name, item.extension ?? "", typeof(AudioClip), out DestroyMethod _);
            return asset is AudioClip clip ? new NAudioClip(clip) : (object)asset;
        }

        public static void UnloadObject(UnityEngine.Object obj) => UnloadObjectCallback?.Invoke(obj);
    }
}

namespace FairyGUI.Utils
{
    public class XML
    {
        private readonly System.Xml.Linq.XElement element;
        public string name => this.element.Name.LocalName;
        public string text => this.element.Value;

        public XML(string text)
        {
            this.element = System.Xml.Linq.XElement.Parse(text);
        }

        private XML(System.Xml.Linq.XElement element)
        {
            this.element = element;
        }

        public string GetAttribute(string attrName) => this.element.Attribute(attrName)?.Value;
        public int GetAttributeInt(string attrName, int def = 0) => int.TryParse(this.GetAttribute(attrName), out int v) ? v : def;
        public IEnumerable<XML> Elements() => this.element.Elements().Select(e => new XML(e));
        public IEnumerable<XML> Elements(string selector) => this.element.Elements(selector).Select(e => new XML(e));
    }
}
