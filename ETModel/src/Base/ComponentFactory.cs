/*
 * Creates components, hangs them under a parent and runs their awake systems.
 */
namespace ETModel
{
    public static class ComponentFactory
    {
        public static T Create<T>(bool isFromPool = false) where T : Component, new()
        {
            return CreateWithParent<T>(null, isFromPool);
        }

        public static T CreateWithParent<T>(Component parent, bool isFromPool = false) where T : Component, new()
        {
            // The object initializer runs after the constructor has already given the component
            // its id and registered it. Parent is set before the awake systems run, so Awake code
            // can reach its parent.
            T component = new T { IsFromPool = isFromPool, Parent = parent };
            Game.EventSystem.Awake(component);
            return component;
        }

        public static T CreateWithParent<T, A>(Component parent, A a) where T : Component, new()
        {
            // IsFromPool is not set here, so it keeps its default of false.
            T component = new T { Parent = parent };
            Game.EventSystem.Awake(component, a);
            return component;
        }
    }
}
