/*
 * Entry points for WeChat results coming back from native code; each takes one JSON string. Each
 * method reads err_code and any extra fields, then passes plain strings to the WeChatComponent
 * found on Game.Scene during Awake.
 */
using LitJson;
using UnityEngine;

namespace ETModel
{
    public class WeChatCallbackComponent : MonoBehaviour
    {
        private WeChatComponent component;

        private void Awake()
        {
            // If the scene has no WeChatComponent at this point, the field stays null and the
            // null-conditional calls drop every later result.
            component = Game.Scene.GetComponent<WeChatComponent>();
        }

        //微信登录回调
        public void OnWeChatLogin(string json)
        {
            // The login JSON must carry err_code, app_id and auth_code, and each is read with
            // ToString.
            JsonData data = JsonHelper.FromJson<JsonData>(json);
            string errCode = data["err_code"].ToString();
            string appId = data["app_id"].ToString();
            string authCode = data["auth_code"].ToString();
            component?.OnLogin(errCode, appId, authCode);
        }

        //微信支付回调
        public void OnWeChatPay(string json)
        {
            // A pay result carries only err_code.
            JsonData data = JsonHelper.FromJson<JsonData>(json);
            string errCode = data["err_code"].ToString();
            component?.OnPay(errCode);
        }

        // 微信分享图片回调
        public void OnWeChatShareImage(string json)
        {
            JsonData data = JsonHelper.FromJson<JsonData>(json);
            string errCode = data["err_code"].ToString();
            component?.OnShareImage(errCode);
        }

        // 微信分享网页回调
        public void OnWeChatShareWebPage(string json)
        {
            JsonData data = JsonHelper.FromJson<JsonData>(json);
            string errCode = data["err_code"].ToString();
            component?.OnShareWebPage(errCode);
        }

        // 微信分享小程序回调
        public void OnWeChatShareMiniProgram(string json)
        {
            JsonData data = JsonHelper.FromJson<JsonData>(json);
            string errCode = data["err_code"].ToString();
            component?.OnShareMiniProgram(errCode);
        }

        //微信启动小程序回调
        public void OnWeChatLaunchMiniProgram(string json)
        {
            JsonData data = JsonHelper.FromJson<JsonData>(json);
            string errCode = data["err_code"].ToString();
            // extra_msg is passed on even on failure, and the component decides what to do with
            // it.
            string extraMsg = data["extra_msg"].ToString();
            component?.OnLaunchMiniProgram(errCode, extraMsg);
        }
    }
}
