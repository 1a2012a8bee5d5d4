/*
 * Picks the server URL set for the current distribution channel by using the APPType value as an
 * index into the serialized globalProtos array. Other code reads the result through GlobalProto
 * and the static Instance, which Awake sets. For the Dist and Pre channels, LoadGlobalProto asks
 * that channel's manager server for the force-update version. If the installed version is newer,
 * it switches to the Review entry and sets IsReview. It repeats the request until it succeeds, so
 * GlobalProto is null while the check runs. The other channels use their own entry straight away.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Debug = System.Diagnostics.Debug;

namespace ETModel
{
    public class DeviceInfo
    {
        public string mac_addr; //mac地址，
        public string ip_addr; //外网ip
        public string local_ip_addr; //内网ip，
        public string android_id; //安卓id，
        public string imei; //imei，
        public string oaid; //OAID，
        public string os; // system type   IOS、Android、Other
        public string idfa;//ios idfa
    }


    public class GlobalConfigComponent : MonoBehaviour
    {
        public static GlobalConfigComponent Instance;

        public APPType appType;
        public BaseGlobalProto[] globalProtos;
        BaseGlobalProto curGlobalProto=null;
        public BaseGlobalProto GlobalProto => curGlobalProto;
        
        [NonSerialized]
        public string CheckUpdateUrl;

        [NonSerialized]
        public bool IsReview;

        [NonSerialized]
        public const string CDN_OSS = "https://cdn-oss.example";

        public void Awake()
        {
            Instance = this;
        } 
        
        public void setAPPType(APPType appType)
        {
            this.appType = appType;
            // The array order must match the APPType enum values; an enum value past the end of
            // globalProtos throws IndexOutOfRangeException here.
            curGlobalProto = globalProtos[(int)appType];
            LogEx.LogInfo(this,
                string.Format("setAPPType={0}    ManagerUrl={1}  UserCenterUrl={2}  OfficialUrl={3}",
                    appType, curGlobalProto.ManagerUrl, curGlobalProto.UserCenterUrl, curGlobalProto.OfficialUrl));
        }
        
        public async ETTask LoadGlobalProto()
        {
            //在这里选择线路
            curGlobalProto = globalProtos[(int)appType];
            // This is set from the channel's own entry before any switch to Review, so update
            // checks keep using the channel's manager URL even in review mode.
            CheckUpdateUrl = curGlobalProto.ManagerUrl;
            IsReview = false;
            
            //Dist 和 Pre 渠道需要检查审核服，一定需要 loadglobalproto成功, 成功的话会切换环境
            if (appType == APPType.Dist || appType == APPType.Pre) {
                BaseGlobalProto checkProto = globalProtos[(int)appType];
                // Clearing it drives the retry loop below, which ends only once a response has
                // been fully handled.
                curGlobalProto = null;

                do {
                    //检查审核服，强更请求失败必需重试
                    using (HttpRequestAsyncComponent http = ComponentFactory.Create<HttpRequestAsyncComponent>(true)) 
                    {
                        http.AddRequestHeader("client", "64");
                        try{
                            var config=await http.Get<HttpReqInitConfigNew>($"{checkProto.ManagerUrl}client-server/config/force");
                            APPType reqType=appType;

                            string force_update_ver = config.data.force_update_ver;

                            string apk_ver = Application.version;
                            try
                            {
                                // A "version" text asset in Resources overrides
                                // Application.version when present, and its surrounding whitespace
                                // is trimmed so that Version can parse it.
                                TextAsset textAsset = Resources.Load<TextAsset>("version");
                                if (textAsset != null)
                                {
                                    apk_ver = textAsset.text.Trim();
                                }
                            }
                            catch (Exception e)
                            {
                                Log.Error($"load apk version from resources failed..{e}");
                            }

                            // The comparison is numeric per component: apk "1.2.10" against force
                            // "1.2.9" selects Review, while equal versions keep the channel entry.
                            // A string that Version cannot parse throws into the outer catch and
                            // is retried like a network failure.
                            if (new Version(apk_ver) > new Version(force_update_ver))
                                reqType = APPType.Review;

                            IsReview = reqType == APPType.Review;
                            curGlobalProto = globalProtos[(int)reqType];
                            LogEx.LogWarning(this,
                                $"select globalProtos[{reqType}]" + "  Application.version=" + apk_ver + "  force_update_version=" + force_update_ver);
                        }
                        catch (Exception e) {
                            Log.Error(e);
                            curGlobalProto = null;
                            // The retry waits until the non-cancellable dialog is closed, then
                            // pauses 200 ms before sending the request again.
                            await FUIMConfirmView.CreateInstance().ShowView(new FUIMConfirmView.ConfirmData()
                            {
                                Content = LangModel.Model["download_err2"],
                                isPopup = false,
                                isShowCancel=false,
                            });
                            await TimerComponent.inst.WaitAsync(200);
                        }
                    }
                } while (curGlobalProto == null);
            }
            else
            {
                LogEx.LogWarning(this, $"select globalProtos[{appType}]");
                curGlobalProto = globalProtos[(int)appType];
            }
        }
    }

    [System.Serializable]
    public class BaseGlobalProto
    {
        //管理后台网址  用于获取app全局配置和账号登录
        public string ManagerUrl;
        //用户中心网址  用于绑定账号（手机号/微信等）
        public string UserCenterUrl;
        //官网网址  用于游戏的用户协议
        public string OfficialUrl;

        public string GetUrl(string baseUrl)
        {
            string url = string.IsNullOrEmpty(baseUrl)?"":baseUrl;
            if (!url.EndsWith("/"))
            {
                url += "/";
            }
            url += "Android/";
            return url;
        }
    }

    public class GlobalProto : BaseGlobalProto
    {
        public APPType AppType;
        public string Version;
    }
}
