/*
 * Handles the OnScanQrCodeResult event by logging the raw text and URL-unescaping it for
 * DeviceComponent. Also forwards DeviceComponent's awake step to its own Awake method.
 */
namespace ETModel
{
    [EventAttribute("OnScanQrCodeResult")]
    public class DeviceOnScaneQrCodeResult : AEvent<string>
    {
        protected override void Run(string t)
        {
            Log.Info("DeviceOnScaneQrCodeResult >>>>>>>>>>>>> " + t);
            DeviceComponent.Instance?.OnScanQrCodeResult(StringHelper.UnEscapeURL(t));
        }
    }

    public class DeviceComponentAwakeSystem : AwakeSystem<DeviceComponent>
    {
        public override void Awake(DeviceComponent self)
        {
            self.Awake();
        }
    }
}
