/*
 * Typed bases for the object systems the event system finds by their interfaces.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// Type names the component class a system serves, and Run is the untyped entry point. Run
    /// casts its argument to T, so passing any other object throws InvalidCastException before
    /// Awake runs.
    /// </summary>
    public abstract class AwakeSystem<T> : IAwakeSystem, IAwake
    {
        public Type Type() => typeof(T);
        public void Run(object o) => this.Awake((T)o);
        public abstract void Awake(T self);
    }

    /// <summary>
    /// Follows the same pattern with one awake argument of type A, which Run hands to Awake
    /// unchanged, for components created with a parameter.
    /// </summary>
    public abstract class AwakeSystem<T, A> : IAwakeSystem, IAwake<A>
    {
        public Type Type() => typeof(T);
        public void Run(object o, A a) => this.Awake((T)o, a);
        public abstract void Awake(T self, A a);
    }

    public abstract class UpdateSystem<T> : IUpdateSystem
    {
        public Type Type() => typeof(T);
        public void Run(object o) => this.Update((T)o);
        public abstract void Update(T self);
    }

    public abstract class LateUpdateSystem<T> : ILateUpdateSystem
    {
        public Type Type() => typeof(T);
        public void Run(object o) => this.LateUpdate((T)o);
        public abstract void LateUpdate(T self);
    }

    public abstract class LoadSystem<T> : ILoadSystem
    {
        public Type Type() => typeof(T);
        public void Run(object o) => this.Load((T)o);
        public abstract void Load(T self);
    }

    public abstract class DestroySystem<T> : IDestroySystem
    {
        public Type Type() => typeof(T);
        public void Run(object o) => this.Destroy((T)o);
        public abstract void Destroy(T self);
    }

    public abstract class AEvent : IEvent
    {
        public void Invoke() => this.Run();
        public void Invoke(object obj) => this.Run();
        protected abstract void Run();
    }

    public abstract class AEvent<A> : IEvent
    {
        /// <summary>
        /// Invoke without an argument runs with default(A): null for a class, 0 for an int.
        /// Invoke(obj) casts obj to A and throws if the cast fails.
        /// </summary>
        public void Invoke() => this.Run(default);
        public void Invoke(object obj) => this.Run((A)obj);
        protected abstract void Run(A a);
    }

    public class BaseAttribute : Attribute
    {
        public Type AttributeType { get; }

        public BaseAttribute()
        {
            // GetType returns the runtime class, so a MessageAttribute reports
            // typeof(MessageAttribute) here, not typeof(BaseAttribute).
            this.AttributeType = this.GetType();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ObjectSystemAttribute : BaseAttribute
    {
    }

    /// <summary>
    /// AllowMultiple lets one class carry several [Event] attributes, one for each event type
    /// string it answers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class EventAttribute : BaseAttribute
    {
        public string Type { get; }

        public EventAttribute(string type)
        {
            this.Type = type;
        }
    }
}
