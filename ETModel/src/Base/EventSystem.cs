/*
 * Finds the object systems and events of each added assembly by their interfaces and attributes,
 * and runs them: awake on creation, update and late update every frame, load on reload, destroy on
 * dispose, and events by their string id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ETModel
{
    public sealed class EventSystem
    {
        /// <summary>
        /// Adding an assembly again under the same DLLType replaces this entry, but the systems
        /// registered from the earlier assembly remain in the lists.
        /// </summary>
        private readonly Dictionary<DLLType, Assembly> assemblies = new Dictionary<DLLType, Assembly>();
        /// <summary>
        /// Every live component by instance id: Component's constructor adds it and Dispose removes
        /// it.
        /// </summary>
        private readonly Dictionary<long, Component> allComponents = new Dictionary<long, Component>();
        /// <summary>
        /// Systems are grouped by the component type their Type method returns. Lookups use the
        /// exact runtime type, so a subclass does not get its base class's systems.
        /// </summary>
        private readonly Dictionary<Type, List<object>> systems = new Dictionary<Type, List<object>>();
        private readonly Dictionary<string, List<IEvent>> allEvents = new Dictionary<string, List<IEvent>>();

        public void Add(DLLType dllType, Assembly assembly)
        {
            this.assemblies[dllType] = assembly;
            // Abstract, interface and open generic types are skipped because Activator cannot
            // instantiate them.
            foreach (Type type in assembly.GetTypes().Where(t => !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters))
            {
                foreach (EventAttribute attribute in type.GetCustomAttributes<EventAttribute>(false))
                {
                    // One instance is made per Event attribute, so a class carrying two attributes
                    // is instantiated twice.
                    this.RegisterEvent(attribute.Type, (IEvent)Activator.CreateInstance(type));
                }
                // A type counts as a system when any of its interfaces has a name ending in
                // "System" and sits in IAwakeSystem's namespace.
                if (type.GetInterfaces().Any(i => i.Name.EndsWith("System") && i.Namespace == typeof(IAwakeSystem).Namespace))
                {
                    object system = Activator.CreateInstance(type);
                    // Calls the system's public Type method to learn which component type it
                    // serves.
                    Type target = (Type)type.GetMethod("Type").Invoke(system, null);
                    if (!this.systems.TryGetValue(target, out List<object> list))
                    {
                        this.systems[target] = list = new List<object>();
                    }
                    list.Add(system);
                }
            }
            // Load runs after registration so that load systems from the new assembly also reach
            // components that already exist.
            this.Load();
        }

        public Assembly Get(DLLType dllType) => this.assemblies[dllType];

        public IEnumerable<Type> GetTypes(Type attributeType)
        {
            // Searches types across all added assemblies, and the attribute must be declared on
            // the type itself, since inherit is false.
            return this.assemblies.Values.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && t.IsDefined(attributeType, false));
        }

        public void RegisterEvent(string eventId, IEvent e)
        {
            if (!this.allEvents.TryGetValue(eventId, out List<IEvent> list))
            {
                this.allEvents[eventId] = list = new List<IEvent>();
            }
            list.Add(e);
        }

        public void Add(Component component) => this.allComponents[component.InstanceId] = component;

        public void Remove(long instanceId) => this.allComponents.Remove(instanceId);

        public Component Get(long instanceId)
        {
            this.allComponents.TryGetValue(instanceId, out Component component);
            return component;
        }

        private IEnumerable<S> Of<S>(object component)
        {
            // OfType keeps only the systems of the requested interface, for example only
            // IUpdateSystem. ToArray snapshots the list so registration during a run cannot break
            // the loop.
            return this.systems.TryGetValue(component.GetType(), out List<object> list) ? list.OfType<S>().ToArray() : Array.Empty<S>();
        }

        public void Awake(Component component)
        {
            foreach (IAwake system in this.Of<IAwake>(component))
            {
                system.Run(component);
            }
        }

        public void Awake<A>(Component component, A a)
        {
            foreach (IAwake<A> system in this.Of<IAwake<A>>(component))
            {
                system.Run(component, a);
            }
        }

        public void Destroy(Component component)
        {
            foreach (IDestroySystem system in this.Of<IDestroySystem>(component))
            {
                system.Run(component);
            }
        }

        public void Load()
        {
            // The components are snapshotted because a system may create or dispose components
            // while the loop is running.
            foreach (Component component in this.allComponents.Values.ToArray())
            {
                foreach (ILoadSystem system in this.Of<ILoadSystem>(component))
                {
                    system.Run(component);
                }
            }
        }

        public void Update()
        {
            foreach (Component component in this.allComponents.Values.ToArray())
            {
                foreach (IUpdateSystem system in this.Of<IUpdateSystem>(component))
                {
                    // Checked before each system, so a component disposed earlier in the same
                    // pass, or by one of its own systems, is not updated again.
                    if (!component.IsDisposed) system.Run(component);
                }
            }
        }

        public void LateUpdate()
        {
            foreach (Component component in this.allComponents.Values.ToArray())
            {
                foreach (ILateUpdateSystem system in this.Of<ILateUpdateSystem>(component))
                {
                    if (!component.IsDisposed) system.Run(component);
                }
            }
        }

        public void Run(string type)
        {
            // An event id with no handlers does nothing.
            if (!this.allEvents.TryGetValue(type, out List<IEvent> list)) return;
            foreach (IEvent e in list.ToArray())
            {
                // Each handler's exception is logged so the remaining handlers still run. The list
                // is copied, so a handler may register further events.
                try { e.Invoke(); } catch (Exception ex) { Log.Error(ex); }
            }
        }

        public void Run<A>(string type, A a)
        {
            if (!this.allEvents.TryGetValue(type, out List<IEvent> list)) return;
            foreach (IEvent e in list.ToArray())
            {
                try { e.Invoke(a); } catch (Exception ex) { Log.Error(ex); }
            }
        }
    }
}
