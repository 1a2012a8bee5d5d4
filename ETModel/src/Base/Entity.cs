/*
 * A component that holds at most one child component of each type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    public class Entity : Component
    {
        private readonly Dictionary<Type, Component> components = new Dictionary<Type, Component>();

        public K AddComponent<K>() where K : Component, new()
        {
            // The component is created and awakened before Attach checks for a duplicate. On a
            // duplicate, its awake systems have already run by the time it is disposed and the
            // exception is thrown.
            return this.Attach(ComponentFactory.CreateWithParent<K>(this));
        }

        public K AddComponent<K, P1>(P1 p1) where K : Component, new()
        {
            return this.Attach(ComponentFactory.CreateWithParent<K, P1>(this, p1));
        }

        private K Attach<K>(K component) where K : Component
        {
            // Entries are keyed by the requested type K.
            if (this.components.ContainsKey(typeof(K)))
            {
                component.Dispose();
                throw new Exception($"AddComponent, component already exist, component: {typeof(K).Name}");
            }
            this.components[typeof(K)] = component;
            return component;
        }

        public K GetComponent<K>() where K : Component
        {
            this.components.TryGetValue(typeof(K), out Component component);
            return component as K;
        }

        public void RemoveComponent<K>() where K : Component
        {
            this.GetComponent<K>()?.Dispose();
        }

        internal void Detach(Component component)
        {
            // The identity check ensures a disposing component never removes a different instance
            // stored under the same type.
            if (this.components.TryGetValue(component.GetType(), out Component c) && c == component)
            {
                this.components.Remove(component.GetType());
            }
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            // The values are copied first because each child's Dispose calls Detach, which removes
            // entries from this dictionary during the loop.
            foreach (Component component in this.components.Values.ToArray())
            {
                component.Dispose();
            }
            this.components.Clear();
            // Children are disposed before the entity runs its own destroy systems and leaves its
            // parent.
            base.Dispose();
        }
    }

    public sealed class Scene : Entity
    {
    }
}
