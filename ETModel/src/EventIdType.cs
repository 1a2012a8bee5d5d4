/*
 * Names the string keys that events are raised and subscribed under, plus a keyboard payload
 * carrying a show flag and a height; matching happens on the string value, not the field name.
 */
namespace ETModel
{
    public static class EventIdType
    {
        public const string NumbericChange = "NumbericChange";

        public const string LoadingBegin = "LoadingBegin";
        public const string LoadingFinish = "LoadingFinish";
        public const string TestHotfixSubscribMonoEvent = "TestHotfixSubscribMonoEvent";
        public const string InitHotfixComplete = "InitHotfixComplete";
        public const string GameLanguangeChanged = "GameLanguangeChanged";
   
        public const string DeveceBatteryChanged = "DeveceBatteryChanged";
        public const string DeviceWifiChanged = "DeviceWifiChanged";
        /// <summary>
        /// The field name and its string differ here ("VoiceSdkDisconnected"), so code that
        /// compares against a literal must use the string value.
        /// </summary>
        public const string VoiceSdkConnectLost = "VoiceSdkDisconnected";
        public const string VoiceSdkError = "VoiceSdkError";
        public const string VoiceSdkInterrupted = "VoiceSdkInterrupted";

        public const string InitHotfixChangedToLogin = "InitHotfixChangedToLogin";

        /// <summary>
        /// The string is "LoginFromAppParam", not the field name OpenFromAppParam.
        /// </summary>
        public const string OpenFromAppParam = "LoginFromAppParam";
        public const string OnLightConnect = "OnLightConnect";
        public const string OnLightDisConnect = "OnLightDisConnect";

        public const string OnKeyBoardShowOrHideEvent = "OnKeyBoardShowOrHideEvent";
        public const string OnApplicationPause = "OnApplicationPause";
        public const string OnScanQrCodeResult = "OnScanQrCodeResult";
    }

    public struct KeyboardShowOrHideEvent
    {
        public bool IsShow;
        public int Height;
    }
}
