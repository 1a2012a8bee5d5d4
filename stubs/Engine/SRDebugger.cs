/*
 * Stand-in for the SRDebugger in-game debug panel and its SRF service locator (outside code, a
 * Unity plug-in): settings, the option registry and the option list; no panel is drawn. The panel
 * prefab's objects (DebugPanelRoot, OptionsTabController) exist only when a scene places them.
 */
using System;
using System.Collections.Generic;

public class SRDebug
{
    public static SRDebug Instance { get; private set; }
    public readonly List<SRDebugger.OptionDefinition> Options = new List<SRDebugger.OptionDefinition>();

    public static void Init() => Instance ??= new SRDebug();

    public void AddOption(SRDebugger.OptionDefinition option) => this.Options.Add(option);
}

namespace SRDebugger
{
    public class Settings
    {
        public enum TriggerEnableModes { Enabled, MobileOnly, Off, DevelopmentBuildsOnly }

        public static Settings Instance { get; } = new Settings();
        public bool IsEnabled;
        public TriggerEnableModes EnableTrigger = TriggerEnableModes.Off;
        public bool RequireCode;
        public int[] EntryCode = new int[0];
    }

    public class OptionDefinition
    {
        public string Name, Category;
        public int SortPriority;
        public Action Method;
        public Func<object> Getter;
        public Action<object> Setter;

        public static OptionDefinition FromMethod(string name, Action callback, string category = "Default", int sortPriority = 0)
            => new OptionDefinition { Name = name, Method = callback, Category = category, SortPriority = sortPriority };

        public static OptionDefinition Create<T>(string name, Func<T> getter, Action<T> setter = null, string category = "Default", int sortPriority = 0)
            => new OptionDefinition { Name = name, Getter = () => getter(), Setter = setter == null ? null : v => setter((T)v), Category = category, SortPriority = sortPriority };
    }

    public class IncrementAttribute : Attribute
    {
        public readonly double Increment;
        public IncrementAttribute(double increment) { this.Increment = increment; }
    }

    public class NumberRangeAttribute : Attribute
    {
        public readonly double Min, Max;
        public NumberRangeAttribute(double min, double max) { this.Min = min; this.Max = max; }
    }

    public class SortAttribute : Attribute
    {
        public readonly int SortPriority;
        public SortAttribute(int priority) { this.SortPriority = priority; }
    }
}

namespace SRDebugger.UI
{
    /// <summary>
    /// DebugPanelRoot and OptionsTabController have empty bodies here, while the SRDebugger classes
    /// of these names drive the panel and its options tab.
    /// </summary>
    public class DebugPanelRoot : UnityEngine.MonoBehaviour { }
}

namespace SRDebugger.UI.Tabs
{
    public class OptionsTabController : UnityEngine.MonoBehaviour { }
}

namespace SRDebugger.Internal
{
    public class InternalOptionsRegistry
    {
        public readonly List<object> Containers = new List<object>();
        public void AddOptionContainer(object container) => this.Containers.Add(container);
    }
}

namespace SRF
{
}

namespace SRF.Service
{
    public static class SRServiceManager
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static T GetService<T>() where T : class, new()
        {
            if (!services.TryGetValue(typeof(T), out object service)) services[typeof(T)] = service = new T();
            return (T)service;
        }
    }
}
