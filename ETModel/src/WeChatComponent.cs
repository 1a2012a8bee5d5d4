/*
 * Android bridge to WeChat login, pay, share and mini program launch, plus the handlers that turn
 * native results into the public callbacks. Requests call methods on the current Unity activity.
 * Results come back through WeChatCallbackComponent, which calls the On methods here. After a
 * successful login, the component can also trade the auth code for an access token over HTTPS and
 * then fetch the user profile. Awake must run before any request, because it sets up javaObject
 * and the static inst.
 */
using System;
using System.IO;
using ETModel;
using UnityEngine;
using UnityEngine.Networking;

namespace ETModel
{
	public class WeChatComponentAwakeSystem : AwakeSystem<WeChatComponent>
	{
		public override void Awake(WeChatComponent self)
		{
			self.Awake();
		}
	}

	public class WeChatComponent : Component
	{
		public static WeChatComponent inst { get; private set; }
		
		/// <summary>
		/// Callbacks are plain fields. A caller sets them before a request, and each result goes to
		/// whichever delegate is assigned when it arrives.
		/// </summary>
		public LoginCallback onLoginCallback;
		public LoginUserDataCallback onLoginUserDataCallback;
		public ShareCallback onShareImageCallback;
		public ShareCallback onShareWebPageCallback;
		public ShareCallback onShareMiniProgramCallback;
		public PayCallback onPayCallback;
		public LaunchMiniProgramCallback onLaunchMiniProgramCallback;
		
        AndroidJavaClass javaClass;
        AndroidJavaObject javaObject;
        const string AppSecret = "";
        const string AppSecret_Test = "";

		public void Awake()
		{
			inst = this;
			javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// Every call below targets this activity object by method name.
			javaObject = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
		}
		
		public bool IsInstalled()
		{
			return javaObject.Call<bool>("IsWXInstalled");
		}

		public void WXGotoCustomerService(string corpId, string kfUrl)
		{
			javaObject.Call("WXGotoCustomerService", corpId, kfUrl);
		}

		public void Login(string state)
		{
			javaObject.Call("WXLogin", state);
		}

		public void Pay(string partnerId, string prepayId, string nonceStr, string timestamp, string sign)
		{
			javaObject.Call("WXPay", partnerId, prepayId, nonceStr, timestamp, sign);
		}

		public void LaunchMiniProgram(string path = "")
		{
			// formal is true only for the Dist build type.
			bool formal = GlobalConfigComponent.Instance.appType == APPType.Dist;
			javaObject.Call("LaunchMiniProgram", path, formal);
		}

		public void ShareWebPage(WeChatShareScene scene, string url, string title, string content, byte[] thumb)
		{
			// The scene enum crosses the bridge as its int value.
			javaObject.Call("WXShareWebPage", (int)scene, url, title, content, thumb);
		}

		public void ShareImage(WeChatShareScene scene, byte[] image, byte[] thumb)
		{
			javaObject.Call("WXShareImage", (int)scene, image, thumb);
		}

		public void ShareMiniProgram(WeChatShareScene scene, string webpageUrl, string userName,
			string path, string title, string desc, byte[] thumb)
		{
			javaObject.Call("WXShareMiniProgram", (int)scene, webpageUrl, userName, path, title, desc, thumb);
		}

		public async void OnLogin(string errCode, string appId, string authCode)
		{
			// String != compares by value, so success needs the native side to send exactly the
			// text in WeChatErr.Ok.
			if (errCode != WeChatErr.Ok)
			{
				Log.Error("WeChat login failed, code=" + errCode);
				// A failure still notifies both callbacks, with an empty code and null user data.
				onLoginCallback?.Invoke(string.Empty);
				onLoginUserDataCallback?.Invoke(null);
				return;
			}

			onLoginCallback?.Invoke(authCode);
			// The delegate is copied before the await, so the user data goes to the callback set
			// at login time even if the field changes while the requests run.
			LoginUserDataCallback loginUserDataCallback = onLoginUserDataCallback;
			if (loginUserDataCallback != null)
			{
				WeChatUserData data = await GetUserDataAsync(appId, authCode);
				loginUserDataCallback(data);
			}
		}

		public void OnShareImage(string errCode)
		{
			if (errCode != WeChatErr.Ok)
			{
				Log.Error("WeChat share failed, code=" + errCode);
			}
			// The callback runs on success and on failure alike, and receives the raw code.
			onShareImageCallback?.Invoke(errCode);
		}

		public void OnShareWebPage(string errCode)
		{
			if (errCode != WeChatErr.Ok)
			{
				Log.Error("WeChat share failed, code=" + errCode);
			}
			onShareWebPageCallback?.Invoke(errCode);
		}
		
		public void OnShareMiniProgram(string errCode)
		{
			if (errCode != WeChatErr.Ok)
			{
				Log.Error("WeChat share failed, code=" + errCode);
			}
			onShareMiniProgramCallback?.Invoke(errCode);
		}

		public void OnLaunchMiniProgram(string errCode, string extraData)
		{
			if (errCode != WeChatErr.Ok)
			{
				Log.Error("WeChat lauchProgram failed, code=" + errCode);
			}
			// Only extraData reaches the callback, so callers do not see errCode here.
			onLaunchMiniProgramCallback?.Invoke(extraData);
		}

		public void OnPay(string errCode)
		{
			if (errCode != WeChatErr.Ok)
			{
				Log.Error("WeChat pay failed, code=" + errCode);
			}
			onPayCallback?.Invoke(errCode);
		}

        /// <summary>
        /// Two-step OAuth: trades the auth code for access_token and openid, then requests the
        /// profile with them. Any step that fails logs an error and returns null.
        /// </summary>
        async ETTask<WeChatUserData> GetUserDataAsync(string appId, string authCode)
        {
			WeChatData data = null;
			using (UnityWebRequestAsync www = ComponentFactory.Create<UnityWebRequestAsync>())
			{
				APPType _appType = GlobalConfigComponent.Instance.appType;
				string secret = string.Empty;

				// Only Dist and Test builds select a secret; Dev, Pre and every other type return
				// null before any request.
				if (_appType == APPType.Dist)
				{
					secret = AppSecret;
				}
				else if (_appType == APPType.Test)
				{
					secret = AppSecret_Test;
				}
				else
				{
					Log.Error($"WeChat no corresponding key.");
					return null;
				}
				
				string url = "https://api.weixin.qq.com/sns/oauth2/access_token?appid=" + appId + "&secret=" + secret + "&code=" + authCode + "&grant_type=authorization_code";
	            await www.DownloadAsync(url);
	            if (www.Request.result != UnityWebRequest.Result.Success)
	            {
	                Log.Error($"WeChat request authorize data failed, result={www.Request.result}");
	                return null;
	            }
	            // JsonUtility fills the fields whose names match the JSON keys.
	            data = JsonUtility.FromJson<WeChatData>(www.Request.downloadHandler.text);
	            if (data == null)
	            {
	                Log.Error("WeChat request authorize data is null.");
	                return null;
	            }
			}
            
			WeChatUserData userData = null;
			// A second request object is used, because the first was disposed when its using block
			// ended.
			using (UnityWebRequestAsync www = ComponentFactory.Create<UnityWebRequestAsync>())
			{
				string url = "https://api.weixin.qq.com/sns/userinfo?access_token=" + data.access_token + "&openid=" + data.openid;
	            await www.DownloadAsync(url);
				if (www.Request.result != UnityWebRequest.Result.Success)
				{
					Log.Error($"WeChat request user data failed, result={www.Request.result}");
					return null;
				}
	            userData = JsonUtility.FromJson<WeChatUserData>(www.Request.downloadHandler.text);
	            if (userData == null)
	            {
	                Log.Error("WeChat request user data is null.");
	                return null;
	            }
			}
			return userData;
        }

		/// <summary>
		/// ShareCallback and PayCallback receive a WeChatErr code string.
		/// </summary>
		public delegate void LoginCallback(string authCode);
		public delegate void LoginUserDataCallback(WeChatUserData userData);

		public delegate void ShareCallback(string result);

		public delegate void PayCallback(string result);

		public delegate void LaunchMiniProgramCallback(string extraData);
    }

    /// <summary>
    /// Token response read by JsonUtility, which is why it is Serializable and its public fields
    /// use the service's key names.
    /// </summary>
    [Serializable]
    public class WeChatData
    {
        public string access_token;
        public string expires_in;
        public string refresh_token;
        public string openid;
        public string scope;

        public override string ToString()
        {
            return $"access_token={access_token}, " + $"expires_in={expires_in}, " +
                   $"refresh_token={refresh_token}, " + $"openid={openid}, " + $"scope={scope}";
        }
    }

    [Serializable]
    public class WeChatUserData
    {
        public string openid;
        public string nickname;
        public int sex;
        public string province;
        public string city;
        public string country;
        public string headimgurl;
        public string[] privilege;
        public string unionid;

        /// <summary>
        /// privilege and unionid are not printed.
        /// </summary>
        public override string ToString()
        {
            return $"openid={openid}, " + $"nickname={nickname}, " + $"sex={sex}, " +
                   $"province={province}, " + $"city={city}, " + $"country={country}, " +
                   $"headimgurl={headimgurl}";
        }
    }

    /// <summary>
    /// Result codes as sent by the native side; the handlers compare only against Ok.
    /// </summary>
    public class WeChatErr
    {
        public static readonly string Ok = "Err_Ok";
        public static readonly string Comm = "Err_Comm";
        public static readonly string UserCancel = "Err_UserCancel";
        public static readonly string SentFailed = "Err_SentFailed";
        public static readonly string AuthDenied = "Err_AuthDenied";
        public static readonly string Unsupport = "Err_Unsupport";
        public static readonly string Ban = "Err_Ban";
    }
}
