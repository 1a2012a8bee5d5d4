/*
 * Awake and Load systems both call FilterComponent.Load, so groups are built on creation and
 * rebuilt on reload.
 */
namespace ETModel
{
    public class FilterAwakeSystem : AwakeSystem<FilterComponent>
    {
        public override void Awake(FilterComponent self)
        {
            self.Load();
        }
    }

    
    public class FilterLoadSystem : LoadSystem<FilterComponent>
    {
        public override void Load(FilterComponent self)
        {
            self.Load();
        }
    }
}
