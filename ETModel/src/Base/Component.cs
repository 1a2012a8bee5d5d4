/*
 * Base of every framework object. A component gets an instance id when it is created, may hang
 * under a parent entity, and on Dispose runs its destroy systems and leaves its parent.
 */
using System;

namespace ETModel
{
    public abstract class Component : IDisposable, ILogPropertys
    {
        public long InstanceId { get; protected set; }
        public bool IsFromPool { get; set; }
        public bool IsDisposed => this.InstanceId == 0;
        public Component Parent { get; set; }
        public Entity Entity => this.Parent as Entity;
        private UnityEngine.GameObject gameObject;
        /// <summary>The scene object that holds this component's Unity parts, made on first use.</summary>
        public UnityEngine.GameObject GameObject => this.gameObject ??= new UnityEngine.GameObject(this.GetType().Name);

        protected Component()
        {
            this.InstanceId = IdGenerater.GenerateInstanceId();
            Game.EventSystem.Add(this);
        }

        public virtual string GetPropertysStr() => $"InstanceId={this.InstanceId}";

        public T GetParent<T>() where T : Component => this.Parent as T;

        public virtual void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            Game.EventSystem.Destroy(this);
            Game.EventSystem.Remove(this.InstanceId);
            this.InstanceId = 0;
            if (this.gameObject != null) UnityEngine.Object.Destroy(this.gameObject);
            (this.Parent as Entity)?.Detach(this);
        }
    }

    public static class IdGenerater
    {
        private static long instanceId;

        public static long GenerateInstanceId() => System.Threading.Interlocked.Increment(ref instanceId);
    }
}
