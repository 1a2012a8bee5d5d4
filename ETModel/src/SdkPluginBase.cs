/*
 * Parameter records for login, pay, share and event reporting, plus a base SDK plugin that
 * forwards calls to an Android-side manager object. Each bridged call passes the method name,
 * SdkIdentify and either a parameter record serialized as JSON or a raw argument. Subclasses
 * override any call they handle differently.
 */
using UnityEngine;

namespace ETModel
{
    public class LoginParam
    {
        public int LoginType;
        public int IntVal;
        public string StrVal;
    }

    public class PayParam
    {
        public string ProductId;
        public string Name;
        public int Count;
        public string Order;
        public string price;
        public string ServerId;
        public string ServerName;
        public string RoleId;
        public string RoleName;
        public int Gold;
        public int Stamp;
        public int Vip;
        public int Level;
    }

    public class ShareParam
    {
        public EShareType ShareType;
        public int Where;
        public string Content;
        public string Title;
        public string Desc;
        public string Link;
        public string thumb;
    }

    public class SubmitDataParam
    {
        public int EventType;
        public string EventJsonData;
    }
    
    
    public class SdkPluginBase
    {
        public int SdkId { get; protected set; }
        /// <summary>
        /// SdkId as decimal text, for example 7 becomes "7". It is the first argument of every
        /// bridged call.
        /// </summary>
        public string SdkIdentify => $"{SdkId}";

        /// <summary>
        /// Sets up nothing, so javaObject stays null.
        /// </summary>
        protected SdkPluginBase()
        {
        }

        /// <summary>
        /// Looks up the plugin class, gets its singleton through the static GetInstance, then calls
        /// Init. Because Init is virtual and called here, an override runs before the subclass
        /// constructor body.
        /// </summary>
        protected SdkPluginBase(int sdkId)
        {
            SdkId = sdkId;
            javaClass = new AndroidJavaClass("com.bravefen.lorrara.plugin.SDKManager");
            javaObject = javaClass.CallStatic<AndroidJavaObject>("GetInstance");
            Init();
        }

        AndroidJavaClass javaClass;
        AndroidJavaObject javaObject;

        protected virtual void Init() //每个平台一定要重载
        {
        }

        public virtual void Login(LoginParam param)
        {
            javaObject.Call("Login", SdkIdentify, JsonHelper.ToJson(param));
        }

        public virtual void Logout()
        {
            javaObject.Call("Logout", SdkIdentify);
        }

        /// <summary>
        /// Does nothing unless overridden.
        /// </summary>
        public virtual void SwitchAccount()
        {
        }

        public virtual void Share(ShareParam param)
        {
            javaObject.Call("Share", SdkIdentify, JsonHelper.ToJson(param));
        }

        public virtual void Pay(PayParam param)
        {
            javaObject.Call("Pay", SdkIdentify, JsonHelper.ToJson(param));
        }

        /// <summary>
        /// SetUp and AfterPaySuccess forward the string as given, with no JSON conversion.
        /// </summary>
        public virtual void SetUp(string param)
        {
            javaObject.Call("Setup", SdkIdentify, param);
        }

        public virtual void AfterPaySuccess(string param)
        {
            javaObject.Call("AfterPaySuccess", SdkIdentify, param);
        }

        public virtual void SubmitData(SubmitDataParam param)
        {
            javaObject.Call("SubmitData", SdkIdentify, param);
        }
    }
}
