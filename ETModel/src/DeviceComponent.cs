/*
 * Wraps calls into the Android activity that Unity's player exposes, so game code can query and
 * drive the device through one shared instance. Awake stores the instance and, on Android only,
 * the current activity. Most members then forward to a named Java method and fall back to 0, false
 * or an empty string when the activity is missing or the platform is not Android. UpdateBattery
 * polls battery and wifi in a loop and raises a game event when either changes. Requests whose
 * answers arrive later from Java (QR scan, album, photo, map location, device info) park a
 * completion source in a field, and the matching On… method completes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;

namespace ETModel
{
    public class DeviceComponent : Component
    {
        /// <summary>
        /// Set in Awake, so static callers reach the most recently woken component; CopyImageToDCMI
        /// also goes through it rather than through this.
        /// </summary>
        public static DeviceComponent Instance;

        /// <summary>
        /// Non-null while a scan is outstanding; ScanQrCode refuses to start another until
        /// OnScanQrCodeResult clears it.
        /// </summary>
        private ETTaskCompletionSource<string> tcsScanQrCode;

        /// <summary>
        /// Pause between polls in UpdateBattery, passed unchanged to TimerComponent.WaitAsync.
        /// </summary>
        private static int UPDATE_BATTERY_RATE = 5000;

        /// <summary>
        /// Kept at 0 or above, because Unity reports -1 when the battery level is unknown.
        /// </summary>
        private float _batteryLevel;

        /// <summary>
        /// Holds eHight until the first poll replaces it with a real reading.
        /// </summary>
        private EWifiQuality _wifiQuality= EWifiQuality.eHight;

        /// <summary>
        /// Stays null off Android, and the null checks in many members rely on that to return their
        /// defaults.
        /// </summary>
        private AndroidJavaObject _androidActivity;

        /// <summary>
        /// Each of these sources stands for one outstanding request of its kind; the On… method
        /// clears the field before completing it, so a new request can start.
        /// </summary>
        private ETTaskCompletionSource<string> _tcsOpenAlbum;
        private ETTaskCompletionSource<string> _tcsTakePhoto;
        private ETTaskCompletionSource<string> _tcsOpenCamera;
        private ETTaskCompletionSource<MapLocation> _tcsMapLocation;
        /// <summary>
        /// Path handed to Java by TakePhoto and returned to the caller when OnTakePhoto reports
        /// success.
        /// </summary>
        private string _photoFileName;
        /// <summary>
        /// Shared by every RequestGetAllDeviceInfo call made before the answer; OnGetDeviceInfo
        /// clears it before completing it.
        /// </summary>
        private ETTaskCompletionSource<DeviceInfo> _getDeviceInfoTcs;

        public void Awake()
        {
            Instance = this;
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                _androidActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            _batteryLevel = Math.Max(SystemInfo.batteryLevel, 0);
            UpdateBattery().Coroutine();
        }

        /// <summary>
        /// Static, so the cached Java class is shared by every instance and outlives Dispose.
        /// </summary>
        private static AndroidJavaObject _deviceInfo;

        public AndroidJavaObject DeviceInfo
        {
            get
            {
                if (_deviceInfo == null)
                {
                    _deviceInfo = new AndroidJavaClass("com.bravefen.bailangsha.DeviceInfo");
                }

                return _deviceInfo;
            }
        }
        
        public override void Dispose()
        {
            // Completes any pending OpenAlbum or TakePhoto await with an empty result, so those
            // callers resume instead of waiting past disposal.
            OnOpenAlbum(string.Empty);
            OnTakePhoto(false);
            
            base.Dispose();
        }

        private async ETVoid UpdateBattery()
        {
            // Captured so the loop can tell whether this object was disposed, or reused under a
            // new InstanceId while it slept; either case ends the loop.
            long instanceId = this.InstanceId;
            while (true)
            {
                if (this.IsDisposed || instanceId != this.InstanceId)
                {
                    return;
                }

                float oldBatteryLevel = _batteryLevel;
                _batteryLevel = Math.Max(SystemInfo.batteryLevel, 0);
                // Unity gives the level as a fraction, so a change of half a percent fires the
                // event: 0.500 to 0.504 is silent, while 0.500 to 0.490 fires.
                if (Mathf.Abs(oldBatteryLevel - _batteryLevel) >= 0.005)
                {
                    Game.EventSystem.Run(EventIdType.DeveceBatteryChanged);
                }
                
                EWifiQuality oldWifiQuality = _wifiQuality;
                _wifiQuality = GetWifiLevel();
                if (oldWifiQuality != _wifiQuality)
                {
                    Game.EventSystem.Run(EventIdType.DeviceWifiChanged);
                }

                // The wait keeps polling to one reading per interval instead of every frame.
                await TimerComponent.inst.WaitAsync(UPDATE_BATTERY_RATE);
            }
        }

        public float GetBatteryLevel()
        {
            return _batteryLevel;
        }

        public EWifiQuality GetWifiQuality()
        {
            return _wifiQuality;
        }

        private EWifiQuality GetWifiLevel()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return GetAndroidWifiLevel();
            }

            return EWifiQuality.eNone;
        }
        public long GetDeviceTime()
        {
            return TimeHelper.ClientNow;
        }

        public string GetDeviceId(bool forceUpdate=false)
        {
            if (Application.platform == RuntimePlatform.Android )
            {
                return GetAndroidDeviceId(forceUpdate);
            }

            return "";
        }

        private EWifiQuality GetAndroidWifiLevel()
        {
            if (_androidActivity != null)
            {
                // The Java int is cast straight to the enum, so the values returned there must
                // follow EWifiQuality's numbering.
                return (EWifiQuality) _androidActivity.Call<int>("getWifiLevel");
            }
            return EWifiQuality.eNone;
        }
        private string GetAndroidDeviceId(bool forceUpdate=false)
        {
            if (_androidActivity != null)
            {
                var id = _androidActivity.Call<string>("getDeviceId",forceUpdate); 
                // For Pre builds, the MD5 of the manager URL is appended, so one device yields a
                // different id for each configured manager URL.
                if (GlobalConfigComponent.Instance.appType==APPType.Pre)
                {
                    id+= MD5Helper.StringMD5(GlobalConfigComponent.Instance.GlobalProto.ManagerUrl);
                }
                return id;
            }
            return "";
        }

        public void InstallApk(string downloadApkPath)
        {
            if (_androidActivity != null)
            {
                Log.Info("start install apk " + downloadApkPath+"...");
                _androidActivity.Call("installApk", downloadApkPath);
                Log.Info("end install apk " + downloadApkPath+"...");
            }
        }

        private void RestartAndoidApp()
        {
            if (_androidActivity != null)
            {
                Log.Info("start RestartAndoidApp...");
                _androidActivity.Call("restartApp");
                Log.Info("end RestartAndoidApp....");
            }
        }

        public void SetAppLanguage(string lang)
        {
            if (_androidActivity != null)
            {
                _androidActivity.Call("setGameLanguage",lang);
            }
        }
        
        public void RestartGame()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                RestartAndoidApp();
            }
        }

        public void Quit()
        {
            if (_androidActivity != null)
            {
                _androidActivity.Call("quit");
            }
        }

        public int GetStatusBarHeight()
        {
            if (_androidActivity != null)
            {
                return _androidActivity.Call<int>("getStatusBarHeight");
            }

            return 0;
        }

        public int GetStatusBarHeightDP()
        {
            if (_androidActivity != null)
            {
                return _androidActivity.Call<int>("getStatusBarHeightDp");
            }

            return 0;
        }

        public int GetNavigationBarHeight()
        {
            if (_androidActivity != null)
            {
                return _androidActivity.Call<int>("getNavigationBarHeight");
            }

            return 0;
        }

        public int GetKeyBoardHeight()
        {
            // Finds the current activity afresh instead of using the cached one, then measures the
            // part of the window that is still visible.
            using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject unityActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject unityPlayer = unityActivity.Get<AndroidJavaObject>("mUnityPlayer");
                AndroidJavaObject view = unityPlayer.Call<AndroidJavaObject>("getView");
                using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect", new object[0]))
                {
                    view.Call("getWindowVisibleDisplayFrame", new object[] { rect });
                    // The keyboard height is the screen height minus the visible frame height: for
                    // example, 2340 − 1500 = 840 pixels. Anything else that shrinks the visible
                    // frame is counted as well.
                    return Screen.height - rect.Call<int>("height", new object[0]);
                }
            }
        }

        public bool IsAppInstalled(string pkgName)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // This group of methods checks the platform rather than the activity field, so it
                // depends on Awake having set the activity on Android.
                return _androidActivity.Call<bool>("IsAppInstalled", pkgName);
            }

            return false;
        }

        public bool OpenBrowser(string url)
        {

            if (Application.platform == RuntimePlatform.Android)
            {
                return _androidActivity.Call<bool>("OpenBrowser", url);
            }

            return false;
        }
        
        public bool IsIgnoringBatteryOptimizations()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return _androidActivity.Call<bool>("IsIgnoringBatteryOptimizations");
            }

            return false;
        }

        public void JumpToIgnoreBatteryOptimizationSettings()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                _androidActivity.Call("JumpToIgnoreBatteryOptimizationSettings");
            }
        }

        public void StartKeepLiveService()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                _androidActivity.Call("StartKeepLiveService");
            }
        }

        public void StopKeepLiveService()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                _androidActivity.Call("StopKeepLiveService");
            }
        }
        
        public async ETTask<String> ScanQrCode()
        {
            if (tcsScanQrCode != null)
            {
                return "";
            }

            // Camera permission is asked for first, and any outcome other than Successful ends the
            // scan with an empty string.
            var permissionStatus = await PermissionComponent.Inst.RequestGamePermission(GamePermission.eCamera);
            if (permissionStatus != PermissionStatus.Successful)
            {
                return "";
            }
            // A scan started while this one awaited its permission is shared.
            if (Application.platform == RuntimePlatform.Android && tcsScanQrCode == null)
            {
                tcsScanQrCode = new ETTaskCompletionSource<string>();
                _androidActivity.Call("StartScanQrCode");
            }

            // Off Android no source is created, so the caller gets an empty string instead of
            // waiting.
            if (tcsScanQrCode != null)
            {
                return await tcsScanQrCode.Task;
            }

            return "";
        }

        public void OnScanQrCodeResult(string qrCodeResult)
        {
            try
            {
                var scanResult = JsonHelper.FromJson<ScanQrCodeResult>(qrCodeResult);
                // The source is taken and cleared before it is completed, so code resuming from
                // the await can start a new scan.
                ETTaskCompletionSource<string> tcs = tcsScanQrCode;
                tcsScanQrCode = null;
                // An error code of 0 means success and yields the decoded text; any other code
                // yields an empty string.
                if (scanResult.error == 0)
                {
                    tcs?.SetResult(scanResult.qrText);
                }
                else
                {
                    tcs?.SetResult("");
                }
            }
            catch (Exception e)
            {
                // JSON that cannot be parsed is treated like a failed scan: the pending waiter is
                // released with an empty string.
                ETTaskCompletionSource<string> tcs = tcsScanQrCode;
                tcsScanQrCode = null;
                //解析失败
                tcs?.SetResult("");
            }
        }

        public bool IsCanLanuchApp(string urlScheme)
        {
            return false;
        }

        public bool isMicAvailable()
        {
            return _androidActivity?.Call<bool>("isMicAvailable") ?? false;
        }

        public float GetSystemVolume()
        {
            // The Java int is divided by 100, so 40 becomes 0.4.
            return (_androidActivity?.Call<int>("GetSystemMusicVolume") ?? 0) / 100.0f;
        }

        public bool OpenApp(string uri)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return _androidActivity.Call<bool>("OpenApk", uri);

            }

            return false;
        }

        public void BroadcastCameraFolderUpdate(string filePath)
        {
            if (_androidActivity != null)
            {
                _androidActivity.Call("BroadcastCameraFolderUpdate", filePath);
            }
        }

        public string GetDCIMPath()
        {
            if (_androidActivity != null)
            {
                return _androidActivity.Call<string>("GetDCIMPath");
            }

            return "";
        }

        public void CopyImageToDCMI(string filePath)
        {
            string dcmiPath = GetDCIMPath();
            // The DCIM path and the time value are joined without a separator, so the path must
            // end with one for the file to land inside that folder.
            string destFilePath = string.Format("{0}{1}.png", dcmiPath, TimeHelper.Now);
            // File.Copy without overwrite throws if a file with that name already exists.
            System.IO.File.Copy(filePath, destFilePath);
            Instance.BroadcastCameraFolderUpdate(destFilePath);
        }

        public void OnOpenAlbum(string pathName)
        {
            // The field is cleared before SetResult, so a continuation that calls OpenAlbum again
            // is not refused.
            var tcs = _tcsOpenAlbum;
            _tcsOpenAlbum = null;
            tcs?.SetResult(pathName);
        }

        public void OnTakePhoto(bool state)
        {
            var tcs = _tcsTakePhoto;
            _tcsTakePhoto = null;
            // On failure the caller gets an empty string rather than the prepared file name.
            tcs?.SetResult(state ? _photoFileName : string.Empty);
        }

        public void OnSelectLocation(MapLocation location)
        {
            var tcs = _tcsMapLocation;
            _tcsMapLocation = null;
            tcs?.SetResult(location);
        }

        public async ETTask<string> OpenAlbum()
        {
            if (_tcsOpenAlbum != null)
            {
                return string.Empty;
            }
            // The source is set before the permission prompt, so a second call made while the
            // prompt is open returns empty at once.
            _tcsOpenAlbum = new ETTaskCompletionSource<string>();
            List<string> permissions = new List<string>();
            if (!Permission.HasUserAuthorizedPermission("android.permission.READ_EXTERNAL_STORAGE" ))
            {
                permissions.Add("android.permission.READ_EXTERNAL_STORAGE" );
            }
            if (!Permission.HasUserAuthorizedPermission("android.permission.WRITE_EXTERNAL_STORAGE" ))
            {
                permissions.Add("android.permission.WRITE_EXTERNAL_STORAGE" );
            }

            if (permissions.Count > 0)
            {
                // Maps each permission name that a callback reports back to its position, so the
                // callback completes the matching source in tcsList.
                int FindIndex(string name) => permissions.FindIndex(n => n == name);
                List<ETTaskCompletionSource<bool>> tcsList = new List<ETTaskCompletionSource<bool>>();
                for (int i = 0; i < permissions.Count; i++)
                {
                    tcsList.Add(new ETTaskCompletionSource<bool>());
                }
                PermissionCallbacks cbs = new PermissionCallbacks();
                cbs.PermissionGranted += name => tcsList[FindIndex(name)].SetResult(true);
                cbs.PermissionDenied += name => tcsList[FindIndex(name)].SetResult(false);
                cbs.PermissionDeniedAndDontAskAgain += name => tcsList[FindIndex(name)].SetResult(false);
                Permission.RequestUserPermissions(permissions.ToArray(),cbs);
                // The results are awaited in list order, and the first denial ends the request
                // with an empty string.
                foreach (var tcs in tcsList)
                {
                    bool granted = await tcs.Task;
                    if (!granted)
                    {
                        _tcsOpenAlbum = null;
                        return string.Empty;
                    }
                }
            }
            // Off Android nothing is called, and the await below waits for OnOpenAlbum or Dispose.
            _androidActivity?.Call("OpenAlbum");
            return await _tcsOpenAlbum.Task;
        }

        public async ETTask<string> TakePhoto()
        {
            if (_tcsTakePhoto != null)
            {
                return string.Empty;
            }
            _tcsTakePhoto = new ETTaskCompletionSource<string>();
            List<string> permissions = new List<string>();
            if (!Permission.HasUserAuthorizedPermission("android.permission.CAMERA" ))
            {
                permissions.Add("android.permission.CAMERA" );
            }
            if (!Permission.HasUserAuthorizedPermission("android.permission.READ_EXTERNAL_STORAGE" ))
            {
                permissions.Add("android.permission.READ_EXTERNAL_STORAGE" );
            }
            if (!Permission.HasUserAuthorizedPermission("android.permission.WRITE_EXTERNAL_STORAGE" ))
            {
                permissions.Add("android.permission.WRITE_EXTERNAL_STORAGE" );
            }

            if (permissions.Count > 0)
            {
                int FindIndex(string name) => permissions.FindIndex(n => n == name);
                List<ETTaskCompletionSource<bool>> tcsList = new List<ETTaskCompletionSource<bool>>();
                for (int i = 0; i < permissions.Count; i++)
                {
                    tcsList.Add(new ETTaskCompletionSource<bool>());
                }
                PermissionCallbacks cbs = new PermissionCallbacks();
                cbs.PermissionGranted += name => tcsList[FindIndex(name)].SetResult(true);
                cbs.PermissionDenied += name => tcsList[FindIndex(name)].SetResult(false);
                cbs.PermissionDeniedAndDontAskAgain += name => tcsList[FindIndex(name)].SetResult(false);
                Permission.RequestUserPermissions(permissions.ToArray(),cbs);
                foreach (var tcs in tcsList)
                {
                    bool granted = await tcs.Task;
                    if (!granted)
                    {
                        _tcsTakePhoto = null;
                        return string.Empty;
                    }
                }
            }
            // Trailing slashes are trimmed before the directory is created, and tmp.jpg inside it
            // serves as the base for the temporary name.
            string path = PathHelper.AppHotfixResPath.TrimEnd('/', '\\');
            FileHelper.CreateDirectories(path);
            _photoFileName = FileHelper.MakeTempFileName($"{path}/tmp.jpg");
            _androidActivity?.Call("TakePhoto", _photoFileName);
            return await _tcsTakePhoto.Task;
        }
        
        public async ETTask<MapLocation> SelectLocation()
        {
            if (_tcsMapLocation != null)
            {
                // Returns null while a selection is already pending, so the first caller keeps the
                // result.
                return null;
            }
            _tcsMapLocation = new ETTaskCompletionSource<MapLocation>();
            _androidActivity?.Call("SelectLocation");
            return await _tcsMapLocation.Task;
        }
        public void OpenLocation(double latitude, double longitude, string name)
        {
            _androidActivity?.Call("OpenLocation", latitude, longitude, name);
        }

        /// <summary>
        /// 跳转到系统端设置界面
        /// </summary>
        public static void JumpToSettingView()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Debug.Log("跳转到安卓系统设置");
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                jo.Call("EnterSetting");
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Debug.Log("跳转到IOS系统设置");
            }
            else
            {
                Debug.LogWarning("不支持的平台");
            }
        }
        /// <summary>
        /// 取得设备信息
        /// </summary>
        public async ETTask<DeviceInfo> RequestGetAllDeviceInfo()
        {
            // The Java side is asked through the cached DeviceInfo class, and the answer arrives
            // later through OnGetDeviceInfo.
            if (_getDeviceInfoTcs == null)
            {
                _getDeviceInfoTcs = new ETTaskCompletionSource<DeviceInfo>();
                DeviceInfo?.CallStatic("getAllDeviceInfoJson");
            }
            return await _getDeviceInfoTcs.Task;
        }

        public void OnGetDeviceInfo(string json)
        {
            Log.Info("OnGet device info="+json);
            // The JSON is parsed before completion, so the waiter receives a DeviceInfo object
            // rather than the raw string.
            var d = JsonHelper.FromJson<DeviceInfo>(json);
            var tcs = _getDeviceInfoTcs;
            _getDeviceInfoTcs = null;
            tcs?.SetResult(d);
        }
    }
}
