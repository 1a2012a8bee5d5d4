/*
 * Turns native string messages into typed calls. Each public handler parses the JSON or text it
 * receives and forwards the result, either through Game.EventSystem by event name or straight to
 * DeviceComponent.Instance or PermissionComponent.Inst. All media results share one handler, which
 * branches on an error code and then on a function type. The handlers keep no state between calls.
 */
namespace ETModel
{
    public class DeviceCallbackComponent : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// OnDeviceMedia casts the parsed func_type integer straight to this enum, so these values
        /// must match the codes the native side sends.
        /// </summary>
        private enum FuncTypes
        {
            None = 0,
            Album = 1,
            TakePhoto = 2,
            QrCode = 3,
            Map = 4
        }
        
        public void OnKeyBoardShowOrHide(string json)
        {
            var jsonObj = JsonHelper.FromJson<KeyboardShowOrHideEvent>(json);
            // Converts the native pixel height into FairyGUI content units. For example, 600 with
            // a scaleFactor of 2 gives 300, and the int cast drops any fraction.
            jsonObj.Height = (int)(jsonObj.Height / FairyGUI.UIContentScaler.scaleFactor);
            Game.EventSystem.Run<KeyboardShowOrHideEvent>("OnKeyBoardShowOrHideEvent", jsonObj);
        }

        public void OnScanQrCodeResult(string qrCodeText)
        {
            Game.EventSystem.Run<string>("OnScanQrCodeResult", qrCodeText);
        }

        public void OnDeviceMedia(string json)
        {
            var evt = JsonHelper.FromJson<LitJson.JsonData>(json);
            int errCode = int.Parse(evt["err_code"].ToString());
            var funcType = (FuncTypes)int.Parse(evt["func_type"].ToString());
            // A non-zero err_code still notifies DeviceComponent, with an empty path, a false
            // result or a null location. None and QrCode match no case, so they trigger no call.
            if (errCode != 0)
            {
                Log.Error($"OnDeviceMedia '{funcType}' error, code '{errCode}', json '{json}'");
                switch (funcType)
                {
                    case FuncTypes.Album:
                        DeviceComponent.Instance.OnOpenAlbum(string.Empty);
                        break;
                    case FuncTypes.TakePhoto:
                        DeviceComponent.Instance?.OnTakePhoto(false);
                        break;
                    case FuncTypes.Map:
                        DeviceComponent.Instance?.OnSelectLocation(null);
                        break;
                }
            }
            else
            {
                switch (funcType)
                {
                    case FuncTypes.Album:
                        // The path_name value is passed on as text to OnOpenAlbum.
                        var filename = evt["path_name"].ToString();
                        DeviceComponent.Instance?.OnOpenAlbum(filename);
                        break;
                    case FuncTypes.TakePhoto:
                        DeviceComponent.Instance?.OnTakePhoto(true);
                        break;
                    case FuncTypes.Map:
                        // lat and lng go through double.Parse, which throws on non-numeric text.
                        DeviceComponent.Instance?.OnSelectLocation(new MapLocation
                        {
                            address = evt["address"].ToString(),
                            lat = double.Parse(evt["lat"].ToString()),
                            lng = double.Parse(evt["lng"].ToString()),
                            name = evt["name"].ToString(),
                            thumb = evt["thumb"].ToString()
                        });
                        break;
                }
            }
        }

        public void OnPermissionCallback(string json)
        {
            var js = JsonHelper.FromJson<LitJson.JsonData>(json);
            // Both fields are cast from plain integers, so their codes must line up with the
            // GamePermission and PermissionStatus enums.
            var permission = (GamePermission)int.Parse(js["permission"].ToString());
            var status = (PermissionStatus)int.Parse(js["status"].ToString());
            PermissionComponent.Inst?.OnPermissionCallback(permission, status);
        }

        private void OnGetDeviceJsonInfo(string json)
        {
            // Passes the raw JSON on unparsed, so DeviceComponent does the reading.
            DeviceComponent.Instance.OnGetDeviceInfo(json);
        }
    }
}
