/*
 * Registers an awake system, so adding an FUIStartUpComponent calls its own Awake method.
 */
namespace ETModel
{
    [ObjectSystem]
    public class FUIStartUpAwakeSystem : AwakeSystem<FUIStartUpComponent>
    {
        public override void Awake(FUIStartUpComponent self)
        {
            self.Awake();
        }
    }
}
