/*
 * Hooks GIconManager into the framework lifecycle: the awake and destroy systems forward to the
 * manager's own Awake and Destroy.
 */
namespace ETModel
{
    public class GIconManagerAwakeSystem : AwakeSystem<GIconManager>
    {
        public override void Awake(GIconManager self)
        {
            self.Awake();
        }
    }


    public class GIconManagerDestroySystem : DestroySystem<GIconManager>
    {
        public override void Destroy(GIconManager self)
        {
            self.Destroy();
        }

    }



    public partial class GIconManager
    {
    }
}
