/*
 * Hooks PermissionComponent into the ET awake event so its Awake runs on creation.
 */
namespace ETModel
{
    public class PermissionComponentAwakeSystem : AwakeSystem<PermissionComponent>
    {
        public override void Awake(PermissionComponent self)
        {
            self.Awake();
        }
    }
}
