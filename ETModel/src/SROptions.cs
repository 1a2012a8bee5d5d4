/*
 * Holds the SRDebugger setup and the game's custom debug options. OnStartup registers the shared
 * instance as an option container after the first scene loads. SRDebugInitInRelease turns the
 * debugger on behind an entry code, starts it, then runs the __init_ methods through reflection,
 * and those methods register buttons via AddMethod. AddMethod and AddProperty only reach
 * SRDebug.Instance while the debugger is enabled. Each atlas button calls show, which puts a
 * texture into a panel inside the debug canvas and rewires that panel's move and scale buttons.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using ETModel;
using SRDebugger.Internal;
using SRF.Service;
using UnityEngine;
using UnityEngine.Scripting;

[Preserve]
public class SROptions : INotifyPropertyChanged
{
    private const string DynamicAtlasStr = "DynamicAtlas";

    /// <summary>
    /// Distance in anchored-position units that each arrow button moves the texture panel.
    /// </summary>
    private const float moveV = 20;
    /// <summary>
    /// Amount added to or taken from the panel's x and y scale on each scale button press; z is
    /// left unchanged.
    /// </summary>
    private const float scaleV = 0.05F;

    /// <summary>
    /// Single instance handed to SRDebugger in OnStartup and returned by Current.
    /// </summary>
    private static readonly SROptions _current = new SROptions();


    /// <summary>
    /// Finds its views by path under the DebugPanelRoot, so the debug canvas must contain
    /// SR_Canvas/bg with bg_rt/RT (a RawImage) and the bs/up, down, left, right, scale+ and scale-
    /// buttons. Each call flips bg's active state, so choosing an option twice hides the panel
    /// again.
    /// </summary>
    static void show (Texture renderTexture,int index)
    {
        var canvars_transform = UnityEngine.Object.FindObjectOfType<SRDebugger.UI.DebugPanelRoot>().transform;
        var SR_Canvas_group_RectTransform = canvars_transform.Find("SR_Canvas") as RectTransform;
        var SR_Canvas_bg_transform = canvars_transform.Find("SR_Canvas/bg") as RectTransform;
        var bg_rt = canvars_transform.Find("SR_Canvas/bg/bg_rt/RT") as RectTransform;
        bg_rt.GetComponent<UnityEngine.UI.RawImage>().texture = renderTexture;
        // Makes bg a square whose side is the smaller of the canvas group's width and height, e.g.
        // 800x600 gives 600x600.
        SR_Canvas_bg_transform.sizeDelta = Vector2.one * Mathf.Min(SR_Canvas_group_RectTransform.sizeDelta.x, SR_Canvas_group_RectTransform.sizeDelta.y);
        SR_Canvas_bg_transform.gameObject.SetActive(!SR_Canvas_bg_transform.gameObject.activeSelf);
        Debug.LogWarning(index+":"+renderTexture.name, canvars_transform);
        RectTransform bg_rt1 = canvars_transform.Find("SR_Canvas/bg/bg_rt") as RectTransform;
        // Runtime listeners are removed before each new one is added; otherwise every call to show
        // would stack another handler, and one press would move or scale the panel several times.
        SR_Canvas_bg_transform.Find("bs/up").GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
        SR_Canvas_bg_transform.Find("bs/up").GetComponent<UnityEngine.UI.Button>().onClick.AddListener((() => { bg_rt1.anchoredPosition += Vector2.up * moveV; }));
        SR_Canvas_bg_transform.Find("bs/down").GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
        SR_Canvas_bg_transform.Find("bs/down").GetComponent<UnityEngine.UI.Button>().onClick.AddListener((() => { bg_rt1.anchoredPosition += Vector2.down * moveV; }));
        SR_Canvas_bg_transform.Find("bs/left").GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
        SR_Canvas_bg_transform.Find("bs/left").GetComponent<UnityEngine.UI.Button>().onClick.AddListener((() => { bg_rt1.anchoredPosition += Vector2.left * moveV; }));
        SR_Canvas_bg_transform.Find("bs/right").GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
        SR_Canvas_bg_transform.Find("bs/right").GetComponent<UnityEngine.UI.Button>().onClick.AddListener((() => { bg_rt1.anchoredPosition += Vector2.right * moveV; }));
        SR_Canvas_bg_transform.Find("bs/scale+").GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
        SR_Canvas_bg_transform.Find("bs/scale+").GetComponent<UnityEngine.UI.Button>().onClick.AddListener((() => { bg_rt1.localScale += new Vector3(scaleV, scaleV); }));
        SR_Canvas_bg_transform.Find("bs/scale-").GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
        SR_Canvas_bg_transform.Find("bs/scale-").GetComponent<UnityEngine.UI.Button>().onClick.AddListener((() => { bg_rt1.localScale -= new Vector3(scaleV, scaleV); }));

        // Clears overrideSorting on the options tab's Canvas, so that canvas takes its draw order
        // from its parent canvas.
        UnityEngine.Object.FindObjectOfType<SRDebugger.UI.Tabs.OptionsTabController>().GetComponent<UnityEngine.Canvas>().overrideSorting = false;
    }
    /// <summary>
    /// Registers one button per atlas render texture under the DynamicAtlas category. Each button
    /// is named with the "DynamicAtlas " prefix removed, e.g. "DynamicAtlas 2" becomes "2". Nothing
    /// is added unless the debugger is enabled, because AddMethod returns early.
    /// </summary>
    public static void __init_DynamicAtlas()
    {

        var index = 0;
        foreach (var renderTexture in dynamicAtlas.renderTexListCollection)
        {
            // The loop counter is shared by every closure, so each callback gets its own copy;
            // without it every button would log the final count.
            var index1 = index;
            AddMethod(renderTexture.name.Replace("DynamicAtlas ", ""), () =>
            {
                show(renderTexture, index1);
            }, category: DynamicAtlasStr);
            index++;
        }
    }
    /// <summary>
    /// Read through GIconManager.Inst on each access; it is not cached.
    /// </summary>
    static DynamicAtlas.DynamicAtlas dynamicAtlas => GIconManager.Inst.dynamicAtlas;

    public static bool IsEnabled
    {
        get { return SRDebugger.Settings.Instance.IsEnabled; }
        set { SRDebugger.Settings.Instance.IsEnabled = value; }
    }
    /// <summary>
    /// Does nothing if the debugger is already on, so a second call neither restarts it nor adds
    /// the options twice. SRDebug.Init runs before AddOptions because AddMethod needs IsEnabled to
    /// be true and SRDebug.Instance to be ready.
    /// </summary>
    public static void SRDebugInitInRelease()
    {
        if (SRDebugger.Settings.Instance.IsEnabled) return;
        SRDebugger.Settings.Instance.IsEnabled = true;
        SRDebugger.Settings.Instance.EnableTrigger = SRDebugger.Settings.TriggerEnableModes.Enabled;
        SRDebugger.Settings.Instance.RequireCode = true;
        SRDebugger.Settings.Instance.EntryCode = new int[] { 0,0,0,0 };
        SRDebug.Init();
        AddOptions();
    }
    public static void Init()
    {
        // Turns the debugger off; SRDebugInitInRelease can turn it back on later.
        SRDebugger.Settings.Instance.IsEnabled = false;
    }

    static void AddOptions()
    {
        // An ordinal match at index 0 means the method name must begin with exactly "__init_". Each
        // match is invoked with no target and no arguments, in the order reflection returns them.
        var innerMethods = typeof (SROptions).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(x => x.Name.IndexOf("__init_", StringComparison.Ordinal) == 0);
        foreach (var innerMethod in innerMethods)
        {
            innerMethod.Invoke(null, null);
        }
    }
    /// <summary>
    /// Has no effect while the debugger is off; otherwise adds a button that calls callback,
    /// grouped by category and ordered by sortPriority.
    /// </summary>
    public static void AddMethod(string name, Action callback, string category = "Default", int sortPriority = 0)
    {
        if (!IsEnabled) return;
        SRDebug.Instance.AddOption(SRDebugger.OptionDefinition.FromMethod(name, callback, category, sortPriority));
    }
    /// <summary>
    /// Like AddMethod, but for a value option that is read through getter and written through
    /// setter.
    /// </summary>
    public static void AddProperty<T>(string name, Func<T> getter, Action<T> setter = null, string category = "Default", int sortPriority = 0)
    {
        if (!IsEnabled) return;
        SRDebug.Instance.AddOption(SRDebugger.OptionDefinition.Create(name, getter, setter, category, sortPriority));
    }

    public static SROptions Current
    {
        get { return _current; }
    }

    /// <summary>
    /// Runs once after the first scene has loaded, adding Current so that SRDebugger can list its
    /// members, such as sendMessage, as options.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    public static void OnStartup()
    {
        SRServiceManager.GetService<InternalOptionsRegistry>().AddOptionContainer(Current);
    }

    /// <summary>Occurs when a property value changes.</summary>
    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// Raises both the SROptions-typed event and the INotifyPropertyChanged event. The handler is
    /// copied first, so an unsubscribe between the null check and the call cannot null it.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        var handler = PropertyChanged;
        if (handler != null)
            handler(this, propertyName);

        if (InterfacePropertyChangedEventHandler != null)
        {
            InterfacePropertyChangedEventHandler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// Backing store for the explicit INotifyPropertyChanged event, kept apart because the public
    /// PropertyChanged uses a different delegate type.
    /// </summary>
    event System.ComponentModel.PropertyChangedEventHandler InterfacePropertyChangedEventHandler;

    event System.ComponentModel.PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
    {
        add { InterfacePropertyChangedEventHandler += value; }
        remove { InterfacePropertyChangedEventHandler -= value; }
    }

    /// <summary>
    /// Passes a fixed JSON event string to OnIMEvent on the first IMCallbackComponent found in the
    /// scene.
    /// </summary>
    [Category("IM")]
    public void sendMessage()
    {
        string json = "{\"event\":11, \"code\":0, \"left\":0, \"has_package\":false, \"offline\":false, \"message\":{\"destructTime\":0,\"sent_state\":30,\"message_id\":3,\"sent_time\":1648886770430,\"type\":1,\"received_state\":0,\"direction\":2,\"extra\":\"\",\"messageUId\":\"BVT5-7MLV-GUS7-J064\",\"objectName\":\"RC:GuildInvite\",\"sender_id\":\"146461646930706432\",\"canIncludeExpansion\":false,\"messageConfig\":{\"disableNotification\":false},\"isOffLine\":false,\"received_time\":1648886771336,\"target_id\":\"146461646930706432\"}}";
        UnityEngine.Object.FindObjectOfType<IMCallbackComponent>().OnIMEvent(json);
    }

    /// <summary>
    /// These nested attributes only forward to their SRDebugger or System.ComponentModel base
    /// classes, so option members in SROptions can use the short names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        public DisplayNameAttribute(string displayName) : base(displayName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : SRDebugger.IncrementAttribute
    {
        public IncrementAttribute(double increment) : base(increment)
        {

        }
    }
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : SRDebugger.NumberRangeAttribute
    {
        public NumberRangeAttribute(double min, double max) : base(min, max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : SRDebugger.SortAttribute
    {
        public SortAttribute(int priority) : base(priority)
        {
        }
    }
}
